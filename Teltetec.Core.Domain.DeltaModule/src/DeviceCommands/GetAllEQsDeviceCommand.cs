/*
 * Builds a Get command asking the device for all of its EQ settings, with no payload.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class GetAllEQsDeviceCommand : AudioDeviceCommand
    {
        public GetAllEQsDeviceCommand()
        {
            MessageType = AudioDeviceMessageType.GetAllEQs;
            CommandType = AudioDeviceCommandType.Get;
        }
    }
}
