/*
 * Base Get command of the TransparentToMCU type. The Raldalia subclasses choose what to read by
 * setting SubCommand.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class GetTransparentDeviceCommand : AudioDeviceCommand
    {
        public GetTransparentDeviceCommand()
        {
            MessageType = AudioDeviceMessageType.TransparentToMCU;
            CommandType = AudioDeviceCommandType.Get;
        }
    }
}
