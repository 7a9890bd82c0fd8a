/*
 * Base Set command of the TransparentToMCU type. The Raldalia subclasses set SubCommand and a
 * payload on top of it.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class SetTransparentDeviceCommand : AudioDeviceCommand
    {
        public SetTransparentDeviceCommand()
        {
            MessageType = AudioDeviceMessageType.TransparentToMCU;
            CommandType = AudioDeviceCommandType.Set;
        }
    }
}
