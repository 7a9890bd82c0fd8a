/*
 * Builds a Get command asking for the device's charging state, with no payload.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class GetChargingStateCommand : AudioDeviceCommand
    {
        public GetChargingStateCommand()
        {
            MessageType = AudioDeviceMessageType.GetChargingState;
            CommandType = AudioDeviceCommandType.Get;
        }
    }

}
