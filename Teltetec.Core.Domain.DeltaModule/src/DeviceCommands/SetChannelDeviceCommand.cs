/*
 * Builds a SetChannel Set command that encodes the chosen channel as a one-digit string.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class SetChannelDeviceCommand : AudioDeviceCommand
    {
        public SetChannelDeviceCommand(ChannelState channel)
        {
            MessageType = AudioDeviceMessageType.SetChannel;
            CommandType = AudioDeviceCommandType.Set;
            string data = "0";
            // Left maps to "1", Right to "2", and any other ChannelState to "0".
            switch (channel)
            {
                case ChannelState.Left:
                    data = "1";
                    break;
                case ChannelState.Right:
                    data = "2";
                    break;
                default:
                    data = "0";
                    break;
            }

            MessageData = data;
        }
    }
}
