/*
 * Builds a Get command asking for the source info; Parse decodes the reply's first payload byte.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class GetSourceInfoDeviceCommand : AudioDeviceCommand
    {
        public GetSourceInfoDeviceCommand()
        {
            MessageType = AudioDeviceMessageType.SourceInfo;
            CommandType = AudioDeviceCommandType.Get;
        }
    }

}
