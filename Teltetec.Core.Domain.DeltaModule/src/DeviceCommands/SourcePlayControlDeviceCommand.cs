/*
 * Set command for playback control. The payload is the Command member's position as text, so Play
 * sends "0" and Toggle sends "5". Reordering or inserting enum members changes what is sent.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class SourcePlayControlDeviceCommand:AudioDeviceCommand
    {
        public enum Command {
            Play,
            Stop,
            Pause,
            Next,
            Previous,
            Toggle
        }
        public SourcePlayControlDeviceCommand(Command command)
        {
            MessageType = AudioDeviceMessageType.SourcePlayControl;
            CommandType = AudioDeviceCommandType.Set;
            MessageData = ((int)command).ToString();
        }
    }
}
