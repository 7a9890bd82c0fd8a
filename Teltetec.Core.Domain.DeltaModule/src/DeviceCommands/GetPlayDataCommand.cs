/*
 * Builds a Get command asking for the current play data, with no payload.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class GetPlayDataCommand : AudioDeviceCommand
    {
        public GetPlayDataCommand()
        {
            MessageType = AudioDeviceMessageType.GetPlayData;
            CommandType = AudioDeviceCommandType.Get;
        }
    }
}
