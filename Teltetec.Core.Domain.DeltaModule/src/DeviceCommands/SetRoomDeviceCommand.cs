/*
 * Set command that assigns a room. The payload is the room setting's ID as given, so the setting
 * must not be null.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Domain.DeltaModule.Model.Settings;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class SetRoomDeviceCommand : AudioDeviceCommand
    {
        public SetRoomDeviceCommand(RoomSetting setting)
        {
            MessageType = AudioDeviceMessageType.SetRoom;
            CommandType = AudioDeviceCommandType.Set;
            MessageData = setting.ID;
        }
    }
}
