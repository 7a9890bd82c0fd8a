/*
 * Builds a Get command for the device name; SetDeviceNameCommand uses the same message type with
 * Set.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class GetDeviceNameCommand : AudioDeviceCommand
    {
        public GetDeviceNameCommand()
        {
            MessageType = AudioDeviceMessageType.Name;
            CommandType = AudioDeviceCommandType.Get;
        }
    }
}
