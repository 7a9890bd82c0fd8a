/*
 * Builds a Set command of type FactoryReset with no payload.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class FactoryResetCommand : AudioDeviceCommand
    {
        public FactoryResetCommand() : base()
        {
            MessageType = AudioDeviceMessageType.FactoryReset;
            CommandType = AudioDeviceCommandType.Set;
        }
    }
}
