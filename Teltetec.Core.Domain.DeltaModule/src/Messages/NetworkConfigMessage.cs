/*
 * Reports the outcome of a network configuration command. Succeeded is true only for
 * AudioDeviceCommandStatus.Success, and any other status counts as failure.
 */
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public class NetworkConfigMessage : AudioDeviceMessageBase        
    {
        public NetworkConfigMessage(object sender, AudioDevice device, AudioDeviceCommandStatus status) : base(sender, device)
        {
            Succeeded = status == AudioDeviceCommandStatus.Success;
        }

        public bool Succeeded { get; private set; }
    }
}
