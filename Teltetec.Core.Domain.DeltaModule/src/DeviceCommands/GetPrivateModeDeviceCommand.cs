/*
 * Builds a Get command asking for the private mode state, with no payload.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class GetPrivateModeDeviceCommand : AudioDeviceCommand
    {
        public GetPrivateModeDeviceCommand()
        {
            MessageType = AudioDeviceMessageType.PrivateMode;
            CommandType = AudioDeviceCommandType.Get;
        }
    }
}
