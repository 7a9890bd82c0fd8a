/*
 * Builds a Get command of the GetChannel message type; it carries no payload.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class GetChannelDeviceCommand : AudioDeviceCommand
    {
        public GetChannelDeviceCommand()
        {
            MessageType = AudioDeviceMessageType.GetChannel;
            CommandType = AudioDeviceCommandType.Get;
        }
    }
}
