/*
 * Decodes raw source bytes into an AudioSourceInfo. The source comes from ToAudioSource and the
 * state from the third byte.
 */
using System;
using Teltetec.Core.Domain.DeltaModule.Model.SettingStates;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public class SourceInfoMessage : AudioDeviceMessageBase
    {
        public SourceInfoMessage(object sender, AudioDevice device, byte[] sourceInfo) : base(sender, device)
        {
            AudioSourceInfo.Source = sourceInfo.ToAudioSource();
            SetAudioSourceState(sourceInfo);
        }

        private void SetAudioSourceState(byte[] sourceInfo)
        {
            AudioSourceState state;
            // At least three bytes are needed; otherwise State keeps its default. The byte's
            // decimal text is parsed, so byte 3 gives state value 3 even if that value is
            // undefined.
            if (sourceInfo != null 
                && sourceInfo.Length > 2 
                && Enum.TryParse<AudioSourceState>(sourceInfo[2].ToString(), out state))
            {
                AudioSourceInfo.State = state;
            }
        }

        public AudioSourceInfo AudioSourceInfo { get; private set; } = new AudioSourceInfo();
    }
}
