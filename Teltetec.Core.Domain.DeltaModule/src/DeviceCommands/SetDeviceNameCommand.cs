/*
 * Builds a Set command for the device name, carrying the new name unchanged as the payload.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class SetDeviceNameCommand : AudioDeviceCommand
    {
        public SetDeviceNameCommand(string newName)
        {
            MessageType = AudioDeviceMessageType.Name;
            CommandType = AudioDeviceCommandType.Set;
            MessageData = newName;
        }
    }
}
