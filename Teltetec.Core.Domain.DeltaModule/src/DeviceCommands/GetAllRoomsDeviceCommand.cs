/*
 * Builds a Get command asking the device for all rooms, with no payload.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class GetAllRoomsDeviceCommand : AudioDeviceCommand
    {
        public GetAllRoomsDeviceCommand()
        {
            MessageType = AudioDeviceMessageType.GetAllRooms;
            CommandType = AudioDeviceCommandType.Get;
        }
    }
}
