/*
 * Builds a Get command asking for the stored presets, with no payload.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class GetPresetsDeviceCommand : AudioDeviceCommand
    {
        public GetPresetsDeviceCommand()
        {
            MessageType = AudioDeviceMessageType.GetPresets;
            CommandType = AudioDeviceCommandType.Get;
        }
    }
}
