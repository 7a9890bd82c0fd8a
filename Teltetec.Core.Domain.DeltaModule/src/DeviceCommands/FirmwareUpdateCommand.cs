/*
 * Wraps a firmware update message as a device command of the FirmwareUpdate type. The caller picks
 * get or set, and the message is serialized to JSON with Json.NET to form the payload.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Domain.DeltaModule.Model.Messages.FirmwareUpdate;
using Newtonsoft.Json;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class FirmwareUpdateCommand: AudioDeviceCommand
    {
        public FirmwareUpdateCommand(FirmwareUpdateMessage message, AudioDeviceCommandType commandType)
        {
            MessageType = AudioDeviceMessageType.FirmwareUpdate;
            CommandType = commandType;
            MessageData = JsonConvert.SerializeObject(message);
        }
    }
}
