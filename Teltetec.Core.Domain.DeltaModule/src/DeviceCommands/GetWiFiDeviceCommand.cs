/*
 * Builds a Get command asking for Wi-Fi info, with no payload.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class GetWiFiDeviceCommand : AudioDeviceCommand
    {
        public GetWiFiDeviceCommand()
        {
            MessageType = AudioDeviceMessageType.WiFiInfo;
            CommandType = AudioDeviceCommandType.Get;
        }
    }
}
