/*
 * Builds a Get command of the ScanWiFi message type, with no payload.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class ScanWiFiCommand : AudioDeviceCommand
    {
        public ScanWiFiCommand()
        {
            MessageType = AudioDeviceMessageType.ScanWiFi;
            CommandType = AudioDeviceCommandType.Get;
        }
    }
}
