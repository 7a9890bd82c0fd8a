/*
 * Messenger notice that a device is alive; carries only the sender and device.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public class AudioDeviceAliveMessage : AudioDeviceMessageBase
    {
        public AudioDeviceAliveMessage(object sender, AudioDevice device) : base(sender, device)
        {
            
        }
    }
}
