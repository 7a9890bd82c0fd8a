/*
 * Offers a two-entry picker, adaptive or neutral, for a device's adaptive position flag.
 * Initialisation fills Settings from the presets, marks the entry matching Device.AdaptivePosition
 * and sets SelectedIndex. A change made through the command or through the index clears the
 * previous mark, marks the chosen entry, sends a SetPositionCommand and records the value on the
 * device. The index setter and the command handler call each other, and the loop stops once the
 * repeated index assignment reports no change.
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
    public class PositionSetting : SoundSetting
    {
        /// <summary>
        /// The true and false presets are both present, so First never throws here. Each call
        /// returns a new object, not an item held in any view model's Settings.
        /// </summary>
        public static PositionSetting FromValue(bool enabled)
        {           
            return PositionSettings.Presets.First(x => x.Value == enabled);
        }
    }

    public static class PositionSettings
    {
        /// <summary>
        /// A new list is built per read. The adaptive entry uses ID "3", and the neutral entry uses
        /// "0".
        /// </summary>
        public static List<PositionSetting> Presets
        {
            get
            {
                return new List<PositionSetting>
                {
                    new PositionSetting( )
                    {
                        ID = "3",
                        Name = Translation.speaker_settings_position_adaptive,
                        Description = Translation.speaker_settings_position_adaptive_description,
                        Value = true
                    },

                    new PositionSetting()
                    {
                        ID = "0",
                        Name = Translation.speaker_settings_position_neutral,
                        Description = Translation.speaker_settings_position_neutral_description,
                        Value = false
                    }
                };
            }
        }
    }

    public class PositionSettingsViewModel : SpeakerInfoViewModelBase
    {
        private readonly IAudioDeviceManager _audioDeviceManager;

        /// <summary>
        /// Empty until OnInitialised runs, and the SelectedIndex setter ignores all values while it
        /// is empty.
        /// </summary>
        public List<PositionSetting> Settings { get; } = new List<PositionSetting>();

        public PositionSettingsViewModel(IAudioDeviceManager audioDeviceManager, IMvxMessenger messenger)
            : base(audioDeviceManager, messenger)
        {
            _audioDeviceManager = audioDeviceManager;

            this.ViewTitle = Translation.speaker_settings_adaptive_position;
        }

        public override bool SupportsMiniPlayer => false;

        private MvxCommand<PositionSetting> _settingSettingSelectedCommand;

        public MvxCommand<PositionSetting> SettingSelectedCommand
        {
            get { return _settingSettingSelectedCommand ?? (_settingSettingSelectedCommand = new MvxCommand<PositionSetting>(OnSettingSelectedCommand)); }
        }

        /// <summary>
        /// -1 stands for no selection. Once a valid index is stored it cannot return to -1, since
        /// the setter rejects out-of-range values.
        /// </summary>
        private int _selectedIndex = -1;
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                // Valid values are 0 (adaptive) and 1 (neutral), and anything else is ignored
                // silently.
                if (value < 0 || value >= Settings.Count)
                    return;

                // Only a real change of index triggers OnSelectedIndexChanged. Assigning the
                // current index does nothing.
                if (SetProperty(ref _selectedIndex, value))
                {
                    OnSelectedIndexChanged();
                }
            }
        }

        protected override void OnInitialised()
        {
            // Adaptive (true) lands at index 0 and neutral (false) at index 1.
            Settings.AddRange(PositionSettings.Presets);

            // When AdaptivePosition is false this picks the neutral entry at index 1. Without a
            // match, nothing is marked and the index stays -1.
            var setting = Settings.FirstOrDefault(x => x.Value == this.Device.AdaptivePosition);
            if (setting != null)
            {
                setting.Selected = true;

                // Moving from -1 to a valid index fires OnSelectedIndexChanged, which follows the
                // same path as a user selection.
                this.SelectedIndex = this.Settings.IndexOf(setting);
            }
        }


        private void OnSettingSelectedCommand(PositionSetting setting)
        {
            // Only one entry may carry Selected, so the old mark is removed before the new one is
            // set.
            var currentlySelected = Settings.FirstOrDefault(x => x.Selected);
            if (currentlySelected != null)
            {
                currentlySelected.Selected = false;
            }

            setting.Selected = true;
            // For an item not in Settings, IndexOf gives -1 and the setter ignores it. For a new
            // index, the setter calls back here once, and that inner call hits an unchanged index.
            this.SelectedIndex = this.Settings.IndexOf(setting);
            
            // The choice is sent to the device and mirrored on the device model, keeping later
            // reads of AdaptivePosition in line.
            _audioDeviceManager.SendCommand(new SetPositionCommand(setting.Value), this.Device);
            this.Device.AdaptivePosition = setting.Value;

        }

        private void OnSelectedIndexChanged()
        {
            // The index was range-checked by the setter before this runs.
            OnSettingSelectedCommand(this.Settings[this.SelectedIndex]);
        }
    }
}
