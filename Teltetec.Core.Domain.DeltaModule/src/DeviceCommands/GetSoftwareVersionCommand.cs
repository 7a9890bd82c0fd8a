/*
 * Builds a Get command asking for the device software version, with no payload.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class GetSoftwareVersionCommand : AudioDeviceCommand
    {
        public GetSoftwareVersionCommand() : base()
        {
            MessageType = AudioDeviceMessageType.GetSoftwareVersion;
            CommandType = AudioDeviceCommandType.Get;
        }
    }
}
