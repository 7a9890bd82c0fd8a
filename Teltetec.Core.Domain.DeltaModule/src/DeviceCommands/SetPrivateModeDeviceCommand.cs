/*
 * Set command for private mode. Convert.ToInt32 maps the flag to 1 or 0, so the payload is "1" or
 * "0".
 */
using System;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class SetPrivateModeDeviceCommand : AudioDeviceCommand
    {
        public SetPrivateModeDeviceCommand(bool privateMode)
        {
            MessageType = AudioDeviceMessageType.PrivateMode;
            CommandType = AudioDeviceCommandType.Set;
            MessageData = Convert.ToInt32(privateMode).ToString();
        }
    }
}
