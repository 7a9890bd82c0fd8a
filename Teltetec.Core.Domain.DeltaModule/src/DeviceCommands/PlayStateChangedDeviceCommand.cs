/*
 * Builds a Set command of type PlayStateChange with no payload.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class PlayStateChangedDeviceCommand : AudioDeviceCommand
    {
        public PlayStateChangedDeviceCommand()
        {
            MessageType = AudioDeviceMessageType.PlayStateChange;
            CommandType = AudioDeviceCommandType.Set;
        }
    }

}
