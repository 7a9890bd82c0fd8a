/*
 * Builds a Get command asking for the current room, with no payload.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class GetRoomDeviceCommand : AudioDeviceCommand
    {
        public GetRoomDeviceCommand()
        {
            MessageType = AudioDeviceMessageType.GetRoom;
            CommandType = AudioDeviceCommandType.Get;
        }
    }
}
