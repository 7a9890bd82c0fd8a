/*
 * Carries whether a device is in private mode, as a bool decided by the sender.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public class PrivateModeMessage : AudioDeviceMessageBase
    {
        public PrivateModeMessage(object sender, AudioDevice device, bool isPrivate) : base(sender, device)
        {
            IsPrivate = isPrivate;
        }

        public bool IsPrivate { get; private set; }
    }
}
