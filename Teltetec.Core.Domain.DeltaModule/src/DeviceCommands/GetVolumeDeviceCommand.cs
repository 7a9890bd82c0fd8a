/*
 * Builds a Get command for the volume, using the VolumeControl message type.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class GetVolumeDeviceCommand : AudioDeviceCommand
    {
        public GetVolumeDeviceCommand()
        {
            MessageType = AudioDeviceMessageType.VolumeControl;
            CommandType = AudioDeviceCommandType.Get;
        }
    }

}
