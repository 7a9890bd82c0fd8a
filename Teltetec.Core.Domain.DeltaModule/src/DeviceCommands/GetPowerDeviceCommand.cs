/*
 * Builds a Get command requesting the power level, with no payload.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class GetPowerDeviceCommand : AudioDeviceCommand
    {
        public GetPowerDeviceCommand()
        {
            MessageType = AudioDeviceMessageType.PowerLevelRequest;
            CommandType = AudioDeviceCommandType.Get;
        }
    }
}
