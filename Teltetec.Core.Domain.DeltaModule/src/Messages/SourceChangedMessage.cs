/*
 * Reports a change of audio source, decoding the raw source bytes with the ToAudioSource extension
 * when the message is built.
 */
using Teltetec.Core.Domain.DeltaModule.Model.SettingStates;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public class SourceChangedMessage : AudioDeviceMessageBase
    {
        public SourceChangedMessage(object sender, AudioDevice device, byte[] sourceInfo) : base(sender, device)
        { 
            AudioSource = sourceInfo.ToAudioSource();
        }

        public AudioSource AudioSource { get; private set; }
    }
}
