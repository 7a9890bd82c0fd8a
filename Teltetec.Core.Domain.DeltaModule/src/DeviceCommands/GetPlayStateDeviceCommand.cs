/*
 * Builds a Get command that reads the play state through the PlayStateChange message type.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class GetPlayStateDeviceCommand:AudioDeviceCommand
    {
        public GetPlayStateDeviceCommand()
        {
            MessageType = AudioDeviceMessageType.PlayStateChange;
            CommandType = AudioDeviceCommandType.Get;
        }
    }
}
