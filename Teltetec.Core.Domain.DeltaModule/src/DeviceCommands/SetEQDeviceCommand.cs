/*
 * Builds a SetEQ Set command whose payload is the ID of the chosen EQ setting.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Domain.DeltaModule.Model.Settings;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class SetEQDeviceCommand : AudioDeviceCommand
    {
        public SetEQDeviceCommand(EQSetting setting)
        {
            MessageType = AudioDeviceMessageType.SetEQ;
            CommandType = AudioDeviceCommandType.Set;
            MessageData = setting.ID;
        }
    }
}
