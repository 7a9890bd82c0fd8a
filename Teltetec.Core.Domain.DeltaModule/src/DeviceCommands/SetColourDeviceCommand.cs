/*
 * Builds a SetColour Set command whose payload is the ID of the given colour setting.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Domain.DeltaModule.Model.Settings;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class SetColourDeviceCommand : AudioDeviceCommand
    {
        public SetColourDeviceCommand(ColourSetting colour)
        {
            MessageType = AudioDeviceMessageType.SetColour;
            CommandType = AudioDeviceCommandType.Set;
            MessageData = colour.ID;
        }
    }
}
