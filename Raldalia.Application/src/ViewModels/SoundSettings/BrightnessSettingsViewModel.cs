/*
 * Shows a list of brightness presets, marks the one whose ID equals the device's current
 * brightness, and on a pick sends that ID to the device and caches it on Device. OnInitialised
 * fills Settings and sets the first selection without sending anything. Later picks arrive through
 * SettingSelectedCommand, which clears the old Selected flag, marks the new item, updates
 * SelectedIndex and then sends the command.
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
    public class BrightnessSettingsViewModel : SpeakerInfoViewModelBase
    {
        private readonly IAudioDeviceManager _audioDeviceManager;

        public List<BrightnessSetting> Settings { get; } = new List<BrightnessSetting>();

        public BrightnessSettingsViewModel(IAudioDeviceManager audioDeviceManager, IMvxMessenger messenger)
            : base(audioDeviceManager, messenger)
        {
            _audioDeviceManager = audioDeviceManager;

            this.ViewTitle = Translation.speaker_settings_led_brightness;
        }

        public override bool SupportsMiniPlayer => false;

        private MvxCommand<BrightnessSetting> _brightnessSettingSelectedCommand;

        /// <summary>
        /// Built on first read and reused, so every binding gets the same command instance.
        /// </summary>
        public MvxCommand<BrightnessSetting> SettingSelectedCommand
        {
            get { return _brightnessSettingSelectedCommand ?? (_brightnessSettingSelectedCommand = new MvxCommand<BrightnessSetting>(OnBrightnessSelectedCommand)); }
        }

        private int _selectedIndex = -1;
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            // Stores any value with no range check and starts no device call. In this class a new
            // brightness reaches the device only through SettingSelectedCommand.
            set
            {
                SetProperty(ref _selectedIndex, value);
            }
        }

        protected override void OnInitialised()
        {
            // Loads new preset instances for this screen; nothing is selected if the device
            // brightness matches no ID.
            Settings.AddRange(BrightnessSettings.Presets);

            // Brightness is matched by string ID.
            var setting = Settings.FirstOrDefault(x => x.ID == this.Device.Brightness);
            if (setting != null)
            {
                setting.Selected = true;

                // Unlike a pick, this only records the index, so opening the screen sends nothing
                // to the device.
                this.SelectedIndex = this.Settings.IndexOf(setting);
            }
        }

        private void OnBrightnessSelectedCommand(BrightnessSetting setting)
        {
            // Keeps at most one item selected before the new choice is marked.
            var currentlySelected = Settings.FirstOrDefault(x => x.Selected);
            if (currentlySelected != null)
            {
                currentlySelected.Selected = false;
            }

            setting.Selected = true;
            // Keeps the bound index in step with the Selected flag just set.
            this.SelectedIndex = this.Settings.IndexOf(setting);


            // The command goes out before the cached Device value is updated; the local value
            // changes whatever the send does.
            _audioDeviceManager.SendCommand(new SetBrightnessCommand(setting.ID), this.Device);
            this.Device.Brightness = setting.ID;
        }
    }
}
