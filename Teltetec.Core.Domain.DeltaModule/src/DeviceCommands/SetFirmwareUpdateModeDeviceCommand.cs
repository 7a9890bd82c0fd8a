/*
 * Set command that picks the firmware update mode. The payload is the literal text AUTO when
 * automatic updating is requested and MANUAL otherwise.
 */
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class SetFirmwareUpdateModeDeviceCommand : AudioDeviceCommand
    {
        public SetFirmwareUpdateModeDeviceCommand(bool autoUpdate)
        {
            MessageType = AudioDeviceMessageType.FirmwareUpdateMode;
            CommandType = AudioDeviceCommandType.Set;
            MessageData = autoUpdate ? "AUTO" : "MANUAL";
        }
    }
}
