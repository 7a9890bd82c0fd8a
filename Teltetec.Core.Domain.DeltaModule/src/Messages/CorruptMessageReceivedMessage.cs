/*
 * Wraps the AudioDeviceCommand a device sent so subscribers can handle it as a corrupt-message
 * notice; the command is stored unchanged.
 */
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public class CorruptMessageReceivedMessage : AudioDeviceMessageBase
    {
        public CorruptMessageReceivedMessage(object sender, AudioDevice device, AudioDeviceCommand command) : base(sender, device)
        {
            Command = command;
        }

        public AudioDeviceCommand Command { get; private set; }
    }
}
