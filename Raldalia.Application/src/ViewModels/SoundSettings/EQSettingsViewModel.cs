/*
 * Lists the equalizer presets for one device and applies the one the user picks. Settings is
 * filled with the presets on initialisation, and the preset whose ID matches the device's current
 * EQ is marked and selected. Both the selection command and SelectedIndex changes go through
 * OnEQSettingSelectedCommand. It moves the single Selected flag, sends a SetEQCommand to the
 * device and mirrors the new ID into Device.EQ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia;
using Raldalia.Core.Domain.Strings;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

using MvvmCross.Plugins.Messenger;

namespace Raldalia.Application.ViewModels.SoundSettings
{
    public class EQSettingsViewModel : SpeakerInfoViewModelBase
    {
        private readonly IAudioDeviceManager _audioDeviceManager;
        private MvxCommand<EQSoundSetting> _eqSettingSelectedCommand;
        /// <summary>
        /// Starts at -1 so that the first valid assignment counts as a change and runs the
        /// selection logic.
        /// </summary>
        private int _selectedIndex = -1;

        public List<EQSoundSetting> Settings { get; } = new List<EQSoundSetting>();

        public EQSettingsViewModel(IAudioDeviceManager audioDeviceManager, IMvxMessenger messenger) : base(audioDeviceManager, messenger)
        {
            _audioDeviceManager = audioDeviceManager;

            ViewTitle = Translation.speaker_settings_eq_settings;
        }

        public override bool SupportsMiniPlayer => false;

        public MvxCommand<EQSoundSetting> SettingSelectedCommand => _eqSettingSelectedCommand ?? (_eqSettingSelectedCommand = new MvxCommand<EQSoundSetting>(OnEQSettingSelectedCommand));

        /// <summary>
        /// Public property to get and set the selected item
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                // Out-of-range values are ignored, including -1 and any value while Settings is
                // empty, so the index cannot be cleared once set.
                if (value < 0 || value >= Settings.Count)
                {
                    return;
                }
                if (SetProperty(ref _selectedIndex, value))
                {
                    OnSelectedIndexChanged();
                }
            }
        }

        protected override void OnInitialised()
        {
            Settings.AddRange(EQSoundSettings.Presets);

            // With no EQ on the device, or no matching preset, nothing is selected and no command
            // is sent.
            var selectedSetting = Settings.FirstOrDefault(x => x.ID == Device.EQ?.ID);

            if (selectedSetting != null)
            {
                selectedSetting.Selected = true;
                // Setting the index here runs the full selection path, so the device's current
                // preset is sent back to it on initialisation.
                SelectedIndex = Settings.IndexOf(selectedSetting);
            }
        }

        private void OnEQSettingSelectedCommand(EQSoundSetting setting)
        {
            var currentlySelected = Settings.FirstOrDefault(x => x.Selected);
            if (currentlySelected != null)
            {
                currentlySelected.Selected = false;
            }
            setting.Selected = true;
            // When the index changes, this re-enters this method with the same setting; the nested
            // call stops there because the index no longer changes.
            SelectedIndex = Settings.IndexOf(setting);

            _audioDeviceManager.SendCommand(new SetEQCommand(setting.ID), Device);

            // With no EQ object on the device, the command is still sent but the chosen ID is not
            // stored locally.
            if (Device.EQ != null)
            {
                Device.EQ.ID = setting.ID;
            }
        }

        private void OnSelectedIndexChanged()
        {
            OnEQSettingSelectedCommand(Settings[SelectedIndex]);
        }
    }
}
