/*
 * Adjusts a speaker's treble and bass with slider values that sit at a fixed offset from the
 * values the device stores. Setting either property stores the raw slider value, rounds it and
 * adds the offset. A command is sent only when a device is present and the result differs from
 * what the device holds. OnInitialised converts the device values back the other way.
 */
#region Using

using System;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia;
using Teltetec.Core.Infrastructure.Logging;
using Raldalia.Core.Domain.Strings;
using MvvmCross.Plugins.Messenger;

#endregion

namespace Raldalia.Application.ViewModels.SoundSettings
{
    public class TrebleAndBassSettingsViewModel : SpeakerInfoViewModelBase
    {
        /// <summary>
        /// A slider value of 0 maps to a device value of 6. A slider value of -2.4 rounds to -2 and
        /// is sent as 4. Math.Round rounds halves to even, so 0.5 is sent as 6 and 1.5 as 8.
        /// </summary>
        private const int OffsetValuesBy = 6;

        private readonly IAudioDeviceManager _audioDeviceManager;
        private float _treble = 6;
        private float _bass = 6;

        public TrebleAndBassSettingsViewModel(IAudioDeviceManager audioDeviceManager, IMvxMessenger messenger)
            : base(audioDeviceManager, messenger)
        {
            _audioDeviceManager = audioDeviceManager;

            ViewTitle = Translation.speaker_settings_basstreble;
        }

        public override bool SupportsMiniPlayer
        {
            get { return false; }
        }

        public float Treble
        {
            get { return _treble; }
            set
            {
                SetProperty(ref _treble, value);

                var correctedValue = (int)Math.Round(value) + OffsetValuesBy;

                // Device is updated before the command is sent, so further setter calls that round
                // to the same value send nothing.
                if (Device != null && correctedValue != Device.Treble)
                {
                    Logger.Debug(string.Format("Treble: {0}", correctedValue));

                    Device.Treble = correctedValue;
                    _audioDeviceManager.SendCommand(new SetTrebleCommand(correctedValue), Device);
                }
            }
        }

        public float Bass
        {
            get { return _bass; }
            set
            {
                SetProperty(ref _bass, value);

                var correctedValue = (int)Math.Round(value) + OffsetValuesBy;

                if (Device != null && correctedValue != Device.Bass)
                {
                    Logger.Debug(string.Format("Bass: {0}", correctedValue));

                    Device.Bass = correctedValue;
                    _audioDeviceManager.SendCommand(new SetBassCommand(correctedValue), Device);
                }
            }
        }

        protected override void OnInitialised()
        {
            // The fields are written directly, bypassing the setters, so no command is sent and no
            // change is raised. A negative device value falls back to 6; otherwise a device value
            // of 9 becomes slider value 3.
            _treble = Device.Treble >= 0 ? Device.Treble - OffsetValuesBy : 6;
            _bass = Device.Bass >= 0 ? Device.Bass - OffsetValuesBy : 6;
        }
    }
}
