/*
 * Reports a playback command result: only a result of exactly 1 counts as success.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public class PlaybackControlMessage : AudioDeviceMessageBase
    {
        public PlaybackControlMessage(object sender, AudioDevice device, int result) : base(sender, device)
        {
            Succeeded = result == 1;
        }

        public bool Succeeded { get; private set; }
    }
}
