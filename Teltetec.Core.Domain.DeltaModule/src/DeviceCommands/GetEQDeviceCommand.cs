/*
 * Builds a Get command for the current EQ setting, with no payload.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class GetEQDeviceCommand : AudioDeviceCommand
    {
        public GetEQDeviceCommand()
        {
            MessageType = AudioDeviceMessageType.CurrentEQ;
            CommandType = AudioDeviceCommandType.Get;
        }
    }
}
