/*
 * Messenger notice that a device was found; carries only the sender and device.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public class AudioDeviceFoundMessage : AudioDeviceMessageBase
    {
        public AudioDeviceFoundMessage(object sender, AudioDevice device) : base(sender, device)
        {
            
        }
    }
}
