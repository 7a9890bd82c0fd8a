/*
 * Builds a Get command of the Progress message type; it carries no payload.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class GetProgressDeviceCommand:AudioDeviceCommand
    {
        public GetProgressDeviceCommand()
        {
            MessageType = AudioDeviceMessageType.Progress;
            CommandType = AudioDeviceCommandType.Get;
        }
    }
}
