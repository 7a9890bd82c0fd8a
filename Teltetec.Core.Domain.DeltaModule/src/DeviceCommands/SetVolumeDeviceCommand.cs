/*
 * Set command of the VolumeControl type. Its payload is the volume string exactly as the caller
 * formatted it.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class SetVolumeDeviceCommand : AudioDeviceCommand
    {
        public SetVolumeDeviceCommand(string volume)
        {
            MessageType = AudioDeviceMessageType.VolumeControl;
            CommandType = AudioDeviceCommandType.Set;
            MessageData = volume;
        }
    }
}
