/*
 * Builds a Get command of the StereoPairInfo message type, with no payload.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class GetStereoPairInfoDeviceCommand : AudioDeviceCommand
    {
        public GetStereoPairInfoDeviceCommand()
        {
            MessageType = AudioDeviceMessageType.StereoPairInfo;
            CommandType = AudioDeviceCommandType.Get;
        }
    }
}
