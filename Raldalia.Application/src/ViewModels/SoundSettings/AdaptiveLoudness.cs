/*
 * Offers a two-entry picker, intelligent or off, for a device's adaptive loudness flag. The view
 * model copies the presets into Settings when initialised, marks the entry whose Value matches
 * Device.AdaptiveLoudness and moves SelectedIndex to it. Both the selection command and a change
 * of SelectedIndex run one path: clear the old Selected flag, mark the new entry, send a
 * SetLoudnessCommand and store the value on the device model. The command and the index setter
 * call each other, and the loop ends because the second assignment repeats the same index.
 */
using System.Collections.Generic;
using System.Linq;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia;
using Raldalia.Core.Domain.Strings;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;

namespace Raldalia.Application.ViewModels.SoundSettings
{
    public class LoudnessSetting : SoundSetting
    {
        /// <summary>
        /// First always finds a match, because Presets holds exactly one entry for true and one for
        /// false. The result is a new instance built by that read of Presets.
        /// </summary>
        public static LoudnessSetting FromValue(bool enabled)
        {
            return LoudnessSettings.Presets.First(x => x.Value == enabled);
        }
    }

    public static class LoudnessSettings
    {
        /// <summary>
        /// Builds new objects on every read, so setting Selected on one caller's copy leaves every
        /// other reader's copy untouched.
        /// </summary>
        public static List<LoudnessSetting> Presets
        {
            get
            {
                return new List<LoudnessSetting>
                {
                    new LoudnessSetting()
                    {
                        ID = "1",
                        Name = Translation.speaker_settings_loudness_intelligent,
                        Description = Translation.speaker_settings_loudness_intelligent_description,
                        Value = true
                    },

                    new LoudnessSetting()
                    {
                        ID = "0",
                        Name = Translation.speaker_settings_loudness_off,
                        Description = Translation.speaker_settings_loudness_off_description,
                        Value = false
                    }
                };
            }
        }
    }

    public class LoudnessSettingsViewModel : SpeakerInfoViewModelBase
    {
        private readonly IAudioDeviceManager _audioDeviceManager;

        /// <summary>
        /// Stays empty until OnInitialised fills it, so the SelectedIndex setter rejects every
        /// index before then.
        /// </summary>
        public List<LoudnessSetting> Settings { get; } = new List<LoudnessSetting>();

        public LoudnessSettingsViewModel(IAudioDeviceManager audioDeviceManager, IMvxMessenger messenger)
            : base(audioDeviceManager, messenger)
        {
            _audioDeviceManager = audioDeviceManager;

            this.ViewTitle = Translation.speaker_settings_adaptive_loudness;
        }

        public override bool SupportsMiniPlayer => false;

        private MvxCommand<LoudnessSetting> _settingSettingSelectedCommand;

        public MvxCommand<LoudnessSetting> SettingSelectedCommand
        {
            get { return _settingSettingSelectedCommand ?? (_settingSettingSelectedCommand = new MvxCommand<LoudnessSetting>(OnSettingSelectedCommand)); }
        }

        /// <summary>
        /// -1 means nothing is selected. The setter never stores -1 again, because it rejects
        /// indexes outside Settings.
        /// </summary>
        private int _selectedIndex = -1;
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                // With the two presets only 0 and 1 pass, so 2 or -1 are dropped without an error.
                if (value < 0 || value >= Settings.Count)
                    return;

                // SetProperty returns false when the value equals the stored index, so picking the
                // current entry again does not rerun the selection.
                if (SetProperty(ref _selectedIndex, value))
                {
                    OnSelectedIndexChanged();
                }
            }
        }

        protected override void OnInitialised()
        {
            // After this copy the list holds intelligent (true) at index 0 and off (false) at
            // index 1.
            Settings.AddRange(LoudnessSettings.Presets);

            // If the device flag is true this finds index 0. If nothing matches, no entry is
            // marked and SelectedIndex stays -1.
            var setting = Settings.FirstOrDefault(x => x.Value == this.Device.AdaptiveLoudness);
            if (setting != null)
            {
                setting.Selected = true;

                // Moving the index from -1 to a valid value fires OnSelectedIndexChanged, which
                // runs the same path as a user's choice.
                this.SelectedIndex = this.Settings.IndexOf(setting);
            }
        }


        private void OnSettingSelectedCommand(LoudnessSetting setting)
        {
            // Clearing the previous flag first keeps at most one entry marked Selected.
            var currentlySelected = Settings.FirstOrDefault(x => x.Selected);
            if (currentlySelected != null)
            {
                currentlySelected.Selected = false;
            }

            setting.Selected = true;
            // If the index changes, the setter re-enters this method with the same item. That
            // inner call sets the same index, so SetProperty returns false and the loop stops.
            this.SelectedIndex = this.Settings.IndexOf(setting);

            // The value is sent to the hardware and then written to the device model, so later
            // reads of AdaptiveLoudness reflect the choice.
            _audioDeviceManager.SendCommand(new SetLoudnessCommand(setting.Value), this.Device);
            this.Device.AdaptiveLoudness = setting.Value;

        }

        private void OnSelectedIndexChanged()
        {
            // The setter has already checked that the index lies inside Settings, so this lookup
            // cannot go out of range.
            OnSettingSelectedCommand(this.Settings[this.SelectedIndex]);
        }
    }
}
