/*
 * Builds a Get command asking for the Bluetooth call status, with no payload.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class GetBluetoothCallStatusDeviceCommand : AudioDeviceCommand
    {
        public GetBluetoothCallStatusDeviceCommand()
        {
            MessageType = AudioDeviceMessageType.BluetoothCallStatus;
            CommandType = AudioDeviceCommandType.Get;
        }
    }
}
