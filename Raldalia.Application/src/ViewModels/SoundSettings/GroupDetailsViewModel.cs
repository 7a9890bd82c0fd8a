/*
 * Shows the settings page for a speaker group: a SoundSpace found by its name, plus the devices in
 * the zone of that name. Init must run before the page appears, because building the list reads
 * Name and the stereo-pair flag. The rows are built once on first appearance: edit/delete buttons,
 * a balance entry for stereo pairs, then one row per device. Device lost and found messages are
 * subscribed only while the page is visible and keep those rows in step. Delete unlinks every
 * device in the zone and rename changes the group name, and both then close the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Domain.DeltaModule.Model.Radio;
using Teltetec.Core.Domain.DeltaModule.Model.SettingStates;
using Raldalia.Core.Domain.Strings;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;

namespace Raldalia.Application.ViewModels.SoundSettings
{
    public class GroupDetailsViewModel : ViewModelBase
    {
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IMvxMessenger _messenger;
        private readonly IRadioPlayer _player;

        /// <summary>
        /// Device rows carry the device Id in Data. DeviceSelectedCommand and the lost/found
        /// handlers use that Id to find rows.
        /// </summary>
        public MvxObservableCollection<SettingsItem> SettingsList { get; } = new MvxObservableCollection<SettingsItem>();

        public GroupDetailsViewModel(IAudioDeviceManager audioDeviceManager, IMvxMessenger messenger, IRadioPlayer player)
        {
            _audioDeviceManager = audioDeviceManager;
            _messenger = messenger;
            _player = player;

            this.ViewTitle = Translation.speakergroup_settings_viewtitle;
        }

        public override bool SupportsMiniPlayer => true;

        public string Name { get; set; }

        private MvxCommand _editGroupCommand;
        public MvxCommand EditGroupCommand => _editGroupCommand ?? (_editGroupCommand = new MvxCommand(OnEditGroup));

        private MvxAsyncCommand _deleteGroupCommand;
        public MvxAsyncCommand DeleteGroupCommand => _deleteGroupCommand ?? (_deleteGroupCommand = new MvxAsyncCommand(OnDeleteGroup));

        
        private MvxAsyncCommand _renameGroupCommand;
        public MvxAsyncCommand RenameGroupCommand => _renameGroupCommand ?? (_renameGroupCommand = new MvxAsyncCommand(OnRenameGroup));

        private MvxCommand<SettingsItem> _settingsItemSelectedCommand;
        public MvxCommand<SettingsItem> SettingsItemSelectedCommand
        {
            // Forwards to the tapped item's own command and passes the item itself. An item with
            // no command does nothing.
            get { return _settingsItemSelectedCommand ?? (_settingsItemSelectedCommand = new MvxCommand<SettingsItem>((item) => item.Command?.Execute(item))); }
        }

        private MvxCommand<SettingsItem> _deviceSelectedCommand;
        public MvxCommand<SettingsItem> DeviceSelectedCommand
        {
            get { return _deviceSelectedCommand ?? (_deviceSelectedCommand = new MvxCommand<SettingsItem>(OnDeviceSelected)); }
        }

        MvxSubscriptionToken _deviceLostMessageToken;
        MvxSubscriptionToken _deviceFoundMessageToken;

        /// <summary>
        /// Null when no device has the given name or that device is not a SoundSpace. GroupName is
        /// then null and _isStereoPair is false.
        /// </summary>
        private SoundSpace _soundspace;

        private string _groupName;
        public string GroupName
        {
            get { return _groupName; }
            set { this.SetProperty(ref _groupName, value); }
        }

        bool _isStereoPair;

        /// <summary>
        /// Counted when the list is built and not changed by later lost or found messages.
        /// </summary>
        int _deviceCount;
        
        private bool _isDeleting;
        public bool IsDeleting
        {
            get { return _isDeleting; }
            set { SetProperty(ref _isDeleting, value); }
        }

        public void Init(string name)
        {
            this.Name = name;

            // The as cast yields null instead of throwing when the named device is not a
            // SoundSpace.
            _soundspace = _audioDeviceManager.Devices.FirstOrDefault(d => d.Name == name) as SoundSpace;
            this.GroupName = _soundspace?.DisplayName;

            _isStereoPair = _soundspace?.IsStereoPair ?? false;
        }

        public override async Task OnAppearing()
        {
            await base.OnAppearing();

            // The list is built only on the first appearance. Later appearances keep the rows that
            // the lost/found handlers have maintained.
            if (this.SettingsList.Count == 0)
            {
                InitialiseSettings();
            }

            // The ?? keeps a single subscription per message type. OnDisappearing disposes and
            // clears the tokens, so the next appearance subscribes again. Handlers run on the main
            // thread, where SettingsList is edited.
            _deviceLostMessageToken = _deviceLostMessageToken ?? _messenger.SubscribeOnMainThread<AudioDeviceLostMessage>(msg => this.OnDeviceLost(msg.Device));
            _deviceFoundMessageToken = _deviceFoundMessageToken ?? _messenger.SubscribeOnMainThread<AudioDeviceFoundMessage>(msg => this.OnDeviceFound(msg.Device));
        }

        public override Task OnDisappearing()
        {
            _deviceLostMessageToken?.Dispose();
            _deviceLostMessageToken = null;

            _deviceFoundMessageToken?.Dispose();
            _deviceFoundMessageToken = null;

            return base.OnDisappearing();
        }

        private void InitialiseSettings()
        {
            var list = new List<SettingsItem>();
            // Row order is the two-button row, then the optional group header with balance, then
            // the speakers header, then devices sorted by DisplayName.
            list.Add(new TwoButtonsSettingsItem(Translation.speakergroup_settings_editgroup, EditGroupCommand, Translation.speakergroup_settings_deletegroup, DeleteGroupCommand));

            if (_isStereoPair)
            {
                list.Add(new HeaderSettingsItem(Translation.speakergroup_settings_groupsettingsheader));
                list.Add(new SettingsItem(Translation.speakergroup_settings_balance, null, new MvxCommand(OnBalanceSelected), true));
            }

            list.Add(new HeaderSettingsItem(Translation.speakergroup_settings_speakersheading));     

            var devices = _audioDeviceManager.GetDevicesInZone(Name).OrderBy(d => d.DisplayName).ToArray();
            _deviceCount = devices.Length;

            foreach (var device in devices)
            {
                // The channel state is shown as a subtitle only for stereo pairs.
                list.Add(new SettingsItem(device.DisplayName, _isStereoPair ? device.ChannelState.ToString(): null, DeviceSelectedCommand, true, false, device.Id));
            }

            //If there is a device in the group that is playing some media,
            //set that as the current device for the player
            if (devices != null &&  devices.Any()) 
            {
                // Prefers the group master. Without one, it takes the device with the lowest Id.
                var playingDevice = devices.FirstOrDefault(d => d.GroupState == GroupState.Master) ?? devices.OrderBy(d => d.Id).FirstOrDefault();

                // A known track name selects the device with false. Otherwise, a playing device
                // whose source is known and ordered before Radio selects it with true. In any
                // other case the player is left alone.
                if (!string.IsNullOrEmpty(playingDevice.PlayingTrackData?.Name))
                {
                    _player.SetCurrentDevice(playingDevice, false);
                }

                else if (playingDevice.PlayingState == PlayingState.Playing && playingDevice.Source != RaldaliaAudioSource.Unknown && playingDevice.Source < RaldaliaAudioSource.Radio)
                {
                    _player.SetCurrentDevice(playingDevice, true);
                }
            }

            this.SettingsList.AddRange(list);
        }

        void OnEditGroup()
        { }

        private async Task OnDeleteGroup()
        {
            // A cancelled or declined confirmation leaves the group untouched.
            var result = await Dialog.Confirm(Translation.speakergroup_settings_deleteconfirm_title, string.Format(Translation.speakergroup_settings_deleteconfirm_body, GroupName), Translation.general_yes, Translation.general_cancel);

            if (result)
            {
                // Both flags are raised before awaiting Unlink and are not cleared here, since the
                // page closes afterwards.
                this.IsDeleting = true;
                this.IsBusy = true;

                // Name is the zone key, so every device listed under the group is unlinked.
                var deviceList = _audioDeviceManager.GetDevicesInZone(Name);
                await _audioDeviceManager.Unlink(deviceList);

                this.Close(this);
            }
        }

        private async Task OnRenameGroup()
        {
            try
            {
                // The dialog is prefilled with the current display name. Null or empty input
                // returns before any change.
                var name = await Dialog.GetInput(Translation.speaker_settings_renamedialog_title, Translation.speaker_settings_renamedialog_body, Translation.general_ok, Translation.general_cancel, _soundspace.DisplayName);
                if (string.IsNullOrEmpty(name))
                    return;

                this.IsBusy = true;

                // GroupName is updated before the rename call is awaited.
                this.GroupName = name;
                await _audioDeviceManager.Rename(_soundspace, name);

                this.Close(this);
            }
            catch (OperationCanceledException)
            { }
        }

        private void OnDeviceSelected(SettingsItem item)
        {
            // Data holds the device Id, which is passed to the device settings page as deviceId.
            this.ShowViewModel<SoundSettingsViewModel>(new { deviceId = item.Data });
        }

        void OnDeviceLost(AudioDevice device)
        {
            var existing = SettingsList.FirstOrDefault(i => i.Data == device.Id);
            if (existing != null)
            {
                SettingsList.Remove(existing);
            }
        }

        void OnDeviceFound(AudioDevice device)
        {
            var existing = SettingsList.FirstOrDefault(i => i.Data == device.Id);
            // Only devices in this group's zone that have no row yet are added. They go at the
            // end, unsorted and without a channel subtitle.
            if (device.Zone == this.Name && existing == null)
            {
                SettingsList.Add(new SettingsItem(device.DisplayName, null, DeviceSelectedCommand, true, false, device.Id));
            }
        }

        private void OnBalanceSelected()
        {
            // Balance opens only if exactly two devices were in the zone when the list was built.
            if (_deviceCount == 2)
            {
                this.ShowViewModel<BalanceViewModel>(new { soundspaceName = Name });
            }
        }
    }
}
