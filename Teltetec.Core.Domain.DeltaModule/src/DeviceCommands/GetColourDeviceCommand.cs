/*
 * Builds a Get command asking for the device's colour, with no payload.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class GetColourDeviceCommand : AudioDeviceCommand
    {
        public GetColourDeviceCommand()
        {
            MessageType = AudioDeviceMessageType.GetColour;
            CommandType = AudioDeviceCommandType.Get;
        }
    }
}
