/*
 * Builds a Get command of the GetWiFiSSID message type, with no payload.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class GetWiFiSSIDCommand : AudioDeviceCommand
    {
        public GetWiFiSSIDCommand()
        {
            MessageType = AudioDeviceMessageType.GetWiFiSSID;
            CommandType = AudioDeviceCommandType.Get;
        }
    }
}
