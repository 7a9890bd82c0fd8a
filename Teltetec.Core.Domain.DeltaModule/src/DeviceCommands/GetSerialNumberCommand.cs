/*
 * Builds a Get command asking for the device serial number, with no payload.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class GetSerialNumberCommand : AudioDeviceCommand
    {
        public GetSerialNumberCommand() : base()
        {
            MessageType = AudioDeviceMessageType.GetSerialNumber;
            CommandType = AudioDeviceCommandType.Get;
        }
    }
}
