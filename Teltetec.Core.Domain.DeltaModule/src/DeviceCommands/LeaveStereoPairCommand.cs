/*
 * Builds a Set command of the LeaveStereoPair type, with no payload.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class LeaveStereoPairCommand : AudioDeviceCommand
    {
        public LeaveStereoPairCommand()
        {
            MessageType = AudioDeviceMessageType.LeaveStereoPair;
            CommandType = AudioDeviceCommandType.Set;
        }
    }
}
