/*
 * Builds a Get command of the GetMusicCapabilities message type, with no payload.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class GetMusicCapabilitiesDeviceCommand : AudioDeviceCommand
    {
        public GetMusicCapabilitiesDeviceCommand()
        {
            MessageType = AudioDeviceMessageType.GetMusicCapabilities;
            CommandType = AudioDeviceCommandType.Get;
        }
    }
}
