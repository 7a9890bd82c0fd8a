/*
 * Shows read-only facts about the current speaker as a list of settings rows. The constructor sets
 * the title, and OnInitialised builds the rows once from Device, choosing between two row sets by
 * vendor; the view binds to ConfigItemsList.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;

using Teltetec.Core.Domain.DeltaModule.Model;

using Raldalia.Application.ViewModels.SoundSettings;

using Raldalia.Core.Domain.Strings;
using System.Collections.Generic;

namespace Raldalia.Application.ViewModels
{
    public class AboutSpeakerViewModel : SpeakerInfoViewModelBase
    {
        private readonly List<MvxSubscriptionToken> _messageTokens = new List<MvxSubscriptionToken>();

        public MvxObservableCollection<SettingsItem> ConfigItemsList { get; } = new MvxObservableCollection<SettingsItem>();
        public AboutSpeakerViewModel(IAudioDeviceManager audioDeviceManager, IMvxMessenger messenger) : base(audioDeviceManager, messenger)
        {
            ViewTitle = Translation.speaker_settings_about_section;
        }

        protected override void OnInitialised()
        {
            InitialiseSettings();
        }

        private void InitialiseSettings()
        {
            List<SettingsItem> settingsItems = new List<SettingsItem>();
            // The vendor is upper-cased before comparing, so any casing of the name matches; a
            // null Device or Vendor makes the left side null and takes the second branch. Only
            // this branch adds a package-number row.
            if (Device?.Vendor?.ToUpper() == "RALDALIA")
            {
                // Model, serial and package rows pass the device, a getter and the property name
                // instead of a value read now; the IP and firmware rows get the value as it is at
                // build time.
                settingsItems = new List<SettingsItem>()
                {
                    new SettingsItem(Translation.speaker_settings_model, Device, () => Device.ModuleName?.DisplayName, nameof(Device.ModuleName), null),
                    new SettingsItem(Translation.speaker_settings_ip_address, Device.Ip, null),
                    new SettingsItem(Translation.speaker_settings_serial_number, Device, () => Device.SerialNumber, nameof(Device.SerialNumber), null),
                    new SettingsItem(Translation.speaker_settings_package_number, Device, () => Device.PackageNumber, nameof(Device.PackageNumber), null),
                    new SettingsItem(Translation.speaker_settings_firmware_version, Device.SoftwareVersion, null) 
                };
            }
            else
            {
                // Here the serial number is passed as a value read now, not through a getter.
                settingsItems = new List<SettingsItem>()
                {
                    new SettingsItem(Translation.speaker_settings_model, Device, () => Device.ModuleName?.DisplayName, nameof(Device.ModuleName), null),
                    new SettingsItem(Translation.speaker_settings_ip_address, Device.Ip, null),
                    new SettingsItem(Translation.speaker_settings_serial_number, Device.SerialNumber, null),
                    new SettingsItem(Translation.speaker_settings_firmware_version, Device.SoftwareVersion, null)
                };
            }

            // AddRange appends, so a second call would add the rows again after the first set.
            ConfigItemsList.AddRange(settingsItems);
        }
    }
}
