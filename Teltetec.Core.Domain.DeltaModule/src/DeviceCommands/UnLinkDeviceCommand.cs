/*
 * Set command of the UnLink type that raises its unacknowledged retry limit to int.MaxValue,
 * instead of whatever limit the base class uses.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class UnLinkDeviceCommand : AudioDeviceCommand
    {
        public UnLinkDeviceCommand()
        {
            MessageType = AudioDeviceMessageType.UnLink;
            CommandType = AudioDeviceCommandType.Set;
        }

	    public override int MaxUnacknowledgedRetryCount
	    {
		    get { return int.MaxValue; }
	    }
    }
}
