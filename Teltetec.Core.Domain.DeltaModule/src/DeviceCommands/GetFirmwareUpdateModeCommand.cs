/*
 * Builds a Get command asking for the firmware update mode, with no payload.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class GetFirmwareUpdateModeCommand : AudioDeviceCommand
    {
        public GetFirmwareUpdateModeCommand() : base()
        {
            MessageType = AudioDeviceMessageType.FirmwareUpdateMode;
            CommandType = AudioDeviceCommandType.Get;
        }
    }
}
