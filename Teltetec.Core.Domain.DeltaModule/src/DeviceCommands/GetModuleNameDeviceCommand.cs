/*
 * Builds a Get command asking for the module name, with no payload.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class GetModuleNameDeviceCommand : AudioDeviceCommand
    {
        public GetModuleNameDeviceCommand()
        {
            MessageType = AudioDeviceMessageType.ModuleName;
            CommandType = AudioDeviceCommandType.Get;
        }
    }
}
