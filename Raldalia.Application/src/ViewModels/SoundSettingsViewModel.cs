/*
 * A view model for one audio device's settings screen. It builds a list of settings rows that
 * depends on the device vendor, turns device messages into property change notifications, and
 * sends device commands for the switches. It also handles renaming, changing Wi-Fi and firmware
 * updates. The constructor subscribes to four messages, OnInitialised fills the row list,
 * OnAppearing hooks the firmware check events and starts a delayed check, and OnDisappearing
 * unhooks them and removes the update button. The flags _wifiChangeStarted, _firmwarePromptShown
 * and _firmwareButtonAdded carry state from one appearance to the next.
 */
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Domain.DeltaModule.Model.Radio;
using Teltetec.Core.Domain.DeltaModule.Model.SettingStates;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Utilities;
using Raldalia.Application.ViewModels.FTU;
using Raldalia.Application.ViewModels.SoundSettings;
using Raldalia.Core.Domain;
using Raldalia.Core.Domain.Ftu.Model;
using Raldalia.Core.Domain.Ftu.Model.FtuStages;
using Raldalia.Core.Domain.Strings;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Teltetec.Core.Domain.DeltaModule.Model.FirmwareUpdate;

namespace Raldalia.Application.ViewModels
{
	public class SoundSettingsViewModel : SpeakerInfoViewModelBase
	{
		private readonly IAudioDeviceManager _audioDeviceManager;
		private readonly IMvxMessenger _messenger;
		private readonly IRadioPlayer _player;
		private readonly IFtuState _ftuState;
		private readonly IFirmwareUpdateCheck _firmwareUpdateCheck;
		private readonly IDialog _dialog;

		private MvxCommand<string> _updateDeviceNameCommand;
		private MvxCommand _navigateToEQSettings;
        private MvxCommand _navigateToBrightnessSettings;
		private MvxCommand _navigateToPositionSettings;
		private MvxCommand _navigateToLoudnessSettings;
		private MvxCommand _navigateToTrebleAndBassSettings;
		private MvxCommand<SettingsItem> _settingsItemSelectedCommand;
		private MvxAsyncCommand _renameDeviceCommand;
		private MvxCommand<bool> _firmwareUpdateModeCommand;
		private MvxCommand<bool> _autoPowerOffCommand;
		private MvxAsyncCommand _changeDeviceWifiCommand;
		private MvxCommand _navigateToAboutSpeakerCommand;
		private MvxCommand _updateFirmwareCommand;

		/// <summary>
		/// The tokens for the four constructor subscriptions are kept here so that they stay
		/// referenced for as long as this view model lives.
		/// </summary>
		private readonly List<MvxSubscriptionToken> _messageTokens = new List<MvxSubscriptionToken>();
		/// <summary>
		/// The firmware update row that is currently queued or shown. It is null before any update
		/// event and after removal, and the queued add in AddFirmwareUpdateButton compares against
		/// it by reference.
		/// </summary>
		private SettingsItem _updateButton;

		private string _deviceName;
		private bool _firmwareUpdateAvailable;
		private string _firmwareUpdateUri;

		/// <summary>
		/// _wifiChangeStarted lets the next OnAppearing detect a return from the Wi-Fi flow.
		/// _firmwarePromptShown stays set for the life of this instance, so the update dialog shows
		/// at most once. _firmwareButtonAdded stops a second update row from being added.
		/// </summary>
		private bool _wifiChangeStarted, _firmwarePromptShown, _firmwareButtonAdded;
		/// <summary>
		/// Created on the first OnAppearing that needs source info and reused by later ones through
		/// ??. It is disposed and cleared once an external source has made this device the player's
		/// current device.
		/// </summary>
		private MvxSubscriptionToken _sourceInfoToken;

		public SoundSettingsViewModel(IAudioDeviceManager audioDeviceManager, IMvxMessenger messenger, IRadioPlayer player, IFtuState ftuState, IFirmwareUpdateCheck firmwareUpdateCheck, IDialog dialog) : base(audioDeviceManager, messenger)
		{
			_audioDeviceManager = audioDeviceManager;
			_messenger = messenger;
			_player = player;
			_ftuState = ftuState;
			_firmwareUpdateCheck = firmwareUpdateCheck;
			_dialog = dialog;

			_messageTokens.Add(_messenger.SubscribeOnMainThread<DeviceNameMessage>(OnDeviceNameMessageReceived));
			_messageTokens.Add(_messenger.SubscribeOnMainThread<PowerMessage>(OnPowerInfoMessageReceived));
			_messageTokens.Add(_messenger.SubscribeOnMainThread<WiFiMessage>(OnWifiInfoMessageReceived));
			_messageTokens.Add(_messenger.SubscribeOnMainThread<ChargingStateMessage>(OnChargingStateMessageReceived));

			ViewTitle = Translation.speaker_settings_viewtitle;
		}

		// values
		public string DeviceName
		{
			get { return _deviceName; }
			set { SetProperty(ref _deviceName, value); }
		}

		/// <summary>
		/// Returns false for this screen, which shows its own update dialog in
		/// OnFirmwarePromptAvailable.
		/// </summary>
		public override bool SupportsUpdatePrompt => false;

		public MvxObservableCollection<SettingsItem> ConfigItemsList { get; } = new MvxObservableCollection<SettingsItem>();

		// commands
		public MvxCommand<string> UpdateDeviceNameCommand => _updateDeviceNameCommand ?? (_updateDeviceNameCommand = new MvxCommand<string>(UpdateDeviceName));
		public MvxCommand NavigateToEQSettings => _navigateToEQSettings ?? (_navigateToEQSettings = new MvxCommand(OnNavigateToDeviceConfigPage<EQSettingsViewModel>));
        public MvxCommand NavigateToBrightnessSettings => _navigateToBrightnessSettings ?? (_navigateToBrightnessSettings = new MvxCommand(OnNavigateToDeviceConfigPage<BrightnessSettingsViewModel>));
        public MvxCommand NavigateToPositionSettings => _navigateToPositionSettings ?? (_navigateToPositionSettings = new MvxCommand(OnNavigateToDeviceConfigPage<PositionSettingsViewModel>));
		public MvxCommand NavigateToLoudnessSettings => _navigateToLoudnessSettings ?? (_navigateToLoudnessSettings = new MvxCommand(OnNavigateToDeviceConfigPage<LoudnessSettingsViewModel>));
		public MvxCommand NavigateToTrebleAndBassSettings => _navigateToTrebleAndBassSettings ?? (_navigateToTrebleAndBassSettings = new MvxCommand(OnNavigateToDeviceConfigPage<TrebleAndBassSettingsViewModel>));
		public MvxAsyncCommand RenameDeviceCommand => _renameDeviceCommand ?? (_renameDeviceCommand = new MvxAsyncCommand(OnRenameDeviceCommand));
		/// <summary>
		/// Runs the row's own command with a null parameter. Rows built with a null command, such
		/// as the plain info rows, do nothing when tapped.
		/// </summary>
		public MvxCommand<SettingsItem> SettingsItemSelectedCommand => _settingsItemSelectedCommand ?? (_settingsItemSelectedCommand = new MvxCommand<SettingsItem>(item => { item.Command?.Execute(null); }));
		public MvxCommand<bool> FirmwareUpdateModeCommand => _firmwareUpdateModeCommand ?? (_firmwareUpdateModeCommand = new MvxCommand<bool>(UpdateFirmwareUpdateMode));
		public MvxCommand<bool> AutoPowerOffCommand => _autoPowerOffCommand ?? (_autoPowerOffCommand = new MvxCommand<bool>(UpdateAutoPowerOff));
		public MvxAsyncCommand ChangeDeviceWifiCommand => _changeDeviceWifiCommand ?? (_changeDeviceWifiCommand = new MvxAsyncCommand(ChangeDeviceWifi));
		public MvxCommand NavigateToAboutSpeakerCommand => _navigateToAboutSpeakerCommand ?? (_navigateToAboutSpeakerCommand = new MvxCommand(OnNavigateToDeviceConfigPage<AboutSpeakerViewModel>));
		public MvxCommand UpdateFirmwareCommand => _updateFirmwareCommand ?? (_updateFirmwareCommand = new MvxCommand(OnNavigateToFirmwareUpdatePage));

		/// <summary>
		/// Shown only for the two EvraniaZipp display images, and a negative Power also hides it.
		/// The charge value itself comes from DevicePower.
		/// </summary>
		public bool HasPowerInfo => (Device.DisplayImage == AudioDeviceImage.EvraniaZipp || Device.DisplayImage == AudioDeviceImage.EvraniaZippMini) && Device.Power >= 0;
		/// <summary>
		/// True only for a known Wi-Fi state other than OK, so no indicator appears for a good or
		/// unknown signal.
		/// </summary>
		public bool HasWifiInfo => Device.WiFi != WifiSignalState.Unknown && Device.WiFi != WifiSignalState.OK;
		public bool IsCharging => (Device.DisplayImage == AudioDeviceImage.EvraniaZipp || Device.DisplayImage == AudioDeviceImage.EvraniaZippMini) && Device.ChargingState == ChargingState.Charging;
		public int DevicePower => Device.Power;
		public WifiSignalState WifiStrength => Device.WiFi;

		public bool FirmwareAutoUpdate
		{
			get { return Device.FirmwareAutoUpdate; }
			set
			{
				// The command is sent only on a real change, so binding the same value back to
				// this property sends nothing to the device.
				if (Device.FirmwareAutoUpdate != value)
				{
					Device.FirmwareAutoUpdate = value;
					UpdateFirmwareUpdateMode(value);
				}
			}
		}

		public bool IsFirmwareUpdateModeEnabled => Device.IsFirmwareUpdateModeSupported();

		public bool IsFirmwareUpdateAvailable
		{
			get => _firmwareUpdateAvailable;
			set => SetProperty(ref _firmwareUpdateAvailable, value);
		}

		protected override AudioDevice PresetSelectionDevice => Device;

		// spec methods

		public override Task OnAppearing()
		{
            // With no device there is nothing to query, so no firmware events are hooked. The -=
            // calls in OnDisappearing then simply find no handler to remove.
            if (Device == null)
            {
                return base.OnAppearing();
            }

			// Returning from the Wi-Fi flow with the Wi-Fi change stage completed closes this
			// screen instead of refreshing it. The flag is cleared below, so only the first
			// appearance after the flow can trigger this.
			if (_wifiChangeStarted && _ftuState.LastStageCompleted == typeof(ChangeSpeakerWifiStage))
			{
				return Task.Run(() => Close(this));
			}
			_wifiChangeStarted = false;

			// Asks the manager to fetch any settings the device model does not yet hold, so the
			// value rows can fill in.
			_audioDeviceManager.RequestMissingDeviceSettings(Device);

			// These are hooked on every appearance and unhooked in OnDisappearing, so repeated
			// visits do not stack handlers.
			_firmwareUpdateCheck.FirmwareUpdateAvailable += OnFirmwareUpdateAvailable;
			_firmwareUpdateCheck.FirmwarePromptAvailable += OnFirmwarePromptAvailable;
			// The check starts without being awaited, so appearing does not wait for its
			// one-second delay. The events it raises may therefore arrive off the main thread.
			Task.Run(CheckFirmwareVersion);

			// When a track name is already known, the device becomes the player's current device
			// directly. Otherwise, for an ungrouped device with a known source that is not a
			// preset, the source info is requested so the handler can decide.
			if (!string.IsNullOrEmpty(Device.PlayingTrackData?.Name))
			{
				_player.SetCurrentDevice(Device, false);
			}
			else if (Device.GroupState == GroupState.Free && Device.Source != RaldaliaAudioSource.Unknown && Device.Source < RaldaliaAudioSource.Preset1)
			{
				// in this case we need to retrieve source message to check whether an external source is selected
				_sourceInfoToken = _sourceInfoToken ?? _messenger.Subscribe<SourceInfoMessage>(OnSourceInfoMessageReceived);
				// The reply arrives through OnSourceInfoMessageReceived, which decides whether
				// this device becomes the player's current device.
				_audioDeviceManager.SendCommand(new Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.GetSourceInfoDeviceCommand(), Device);
			}
			return base.OnAppearing();
		}

		public override Task OnDisappearing()
		{
			// The prompt handler may already have removed itself. Removing a handler that is no
			// longer attached has no effect.
			_firmwareUpdateCheck.FirmwareUpdateAvailable -= OnFirmwareUpdateAvailable;
			_firmwareUpdateCheck.FirmwarePromptAvailable -= OnFirmwarePromptAvailable;

			RemoveFirmwareUpdateButton();

			return base.OnDisappearing();
		}

		protected override void OnInitialised()
		{
			// Assumes Device is set by now; the name shown is later kept current by
			// OnDeviceNameMessageReceived.
			DeviceName = Device.DisplayName;

			// FirmwareAutoUpdate and IsFirmwareUpdateModeEnabled read straight from Device, so
			// views bound before Device was known are told to read them again.
			RaisePropertyChanged(() => FirmwareAutoUpdate);
			RaisePropertyChanged(() => IsFirmwareUpdateModeEnabled);

			InitialiseSettings();
		}

		// private methods

		private void InitialiseSettings()
		{
			var settings = new List<SettingsItem>();
			// The vendor is compared upper-cased, so any casing matches. A null Device or Vendor
			// gives the shorter list below.
			if (Device?.Vendor?.ToUpper() == "RALDALIA")
			{
				// Rows built with the device, a value lambda and a Device property name show a
				// value read from the device. Rows built with null in that place show no value.
				// The auto-update switch starts from the current Device.FirmwareAutoUpdate.
				settings = new List<SettingsItem> {
					new HeaderSettingsItem(Translation.speaker_settings_sound_settings_section),
					new SettingsItem(Translation.speaker_settings_eq, Device, ()=> EQSoundSetting.FromId(Device.EQ?.ID).Name, nameof(Device.EQ), NavigateToEQSettings, showDisclosure:true),
					new SettingsItem(Translation.speaker_settings_basstreble, null, NavigateToTrebleAndBassSettings, showDisclosure:true),
					new SettingsItem(Translation.speaker_settings_adaptive_loudness, Device, ()=> LoudnessSetting.FromValue(Device.AdaptiveLoudness).Name, nameof(Device.AdaptiveLoudness), NavigateToLoudnessSettings, showDisclosure:true),
					new SettingsItem(Translation.speaker_settings_adaptive_position, Device, ()=> PositionSetting.FromValue(Device.AdaptivePosition).Name, nameof(Device.AdaptivePosition), NavigateToPositionSettings, showDisclosure:true),

					new HeaderSettingsItem(Translation.speaker_settings_general_section),
					new SettingsItem(Translation.speaker_settings_about_item, null, NavigateToAboutSpeakerCommand, showDisclosure:true),
					new SettingsItem(Translation.presets_header, null, NavigateToPresetsCommand, showDisclosure:true),

					new HeaderSettingsItem(Translation.speaker_settings_preferences_section),
					new SwitchSettingsItem(Translation.speaker_settings_firmware_autoupdate, FirmwareUpdateModeCommand) { Value = Device.FirmwareAutoUpdate },
					new SwitchSettingsItem(Translation.speaker_settings_auto_power_off, Device, ()=> Device.AutoPowerOff, nameof(Device.AutoPowerOff), AutoPowerOffCommand),
					new SettingsItem(Translation.speaker_settings_led_brightness, Device, ()=> BrightnessSetting.FromValue(Device.Brightness).Name, nameof(Device.Brightness), NavigateToBrightnessSettings, showDisclosure:true),
					new SettingsItem(Translation.speaker_settings_wifi, Device, ()=> Device.SSID, nameof(Device.SSID), ChangeDeviceWifiCommand, showDisclosure:true)
				};
			} 
			else
            {
				// Other vendors get presets, read-only info rows and Wi-Fi. The Ip, SerialNumber
				// and SoftwareVersion values are read once at this point, while the model and SSID
				// rows use lambdas.
				settings = new List<SettingsItem> {
					new HeaderSettingsItem(Translation.speaker_settings_general_section),
					new SettingsItem(Translation.presets_header, null, NavigateToPresetsCommand, showDisclosure:true),

					new HeaderSettingsItem(Translation.speaker_settings_about_section),
					new SettingsItem(Translation.speaker_settings_model, Device, ()=> Device.ModuleName?.DisplayName, nameof(Device.ModuleName), null),
					new SettingsItem(Translation.speaker_settings_ip_address, Device.Ip, null),
					new SettingsItem(Translation.speaker_settings_serial_number, Device.SerialNumber, null),
					new SettingsItem(Translation.speaker_settings_firmware_version, Device.SoftwareVersion, null),

					new HeaderSettingsItem(Translation.speaker_settings_preferences_section),
					new SettingsItem(Translation.speaker_settings_wifi, Device, ()=> Device.SSID, nameof(Device.SSID), ChangeDeviceWifiCommand, showDisclosure:true)
				};
			}

			// The auto-update switch is only in the Raldalia list. It is removed by matching its
			// translated title, so this depends on that title staying unique among the items.
			if (!IsFirmwareUpdateModeEnabled)
			{
				settings.RemoveAll(x => x.Title == Translation.speaker_settings_firmware_autoupdate);
			}

			// Rows are appended, so a firmware update row added later by AddFirmwareUpdateButton
			// appears after all of these.
			ConfigItemsList.AddRange(settings);
		}

		/// <summary>
		/// There is no device filter here. Any power message triggers a re-read of the getters, and
		/// those read only this Device.
		/// </summary>
		private void OnPowerInfoMessageReceived(PowerMessage msg)
		{
			InvokeOnMainThread(() =>
			{
				RaisePropertyChanged(() => HasPowerInfo);
				RaisePropertyChanged(() => DevicePower);
			});
		}

		private void OnChargingStateMessageReceived(ChargingStateMessage obj)
		{
			InvokeOnMainThread(() => RaisePropertyChanged(() => IsCharging));
		}

		private void OnWifiInfoMessageReceived(WiFiMessage msg)
		{
			InvokeOnMainThread(() =>
			{
				RaisePropertyChanged(() => HasWifiInfo);
				RaisePropertyChanged(() => WifiStrength);
			});
		}

		/// <summary>
		/// This handler is subscribed with Subscribe rather than SubscribeOnMainThread, so it can
		/// run on the sending thread.
		/// </summary>
		private void OnSourceInfoMessageReceived(SourceInfoMessage msg)
		{
			// filter to show info from selected device
			if (msg.Device?.Id != Device?.Id)
			{
				return;
			}

			// only subscribe to current device for now
			if(msg.AudioSourceInfo.IsExternalSourceActive())
			{
				// set current device only if not already set!
				if (Player.CurrentDevice?.Id != msg.Device?.Id)
				{
					Player.SetCurrentDevice(msg.Device, true);
					_sourceInfoToken?.Dispose();
					_sourceInfoToken = null;
				}
			}
		}
		
		/// <summary>
		/// Renaming with the name the device already has sends nothing. DeviceName is not set here
		/// but when the DeviceNameMessage for this device arrives.
		/// </summary>
		private void UpdateDeviceName(string deviceName)
		{
			if (deviceName != Device.DisplayName)
			{
				_audioDeviceManager.Rename(Device, deviceName);
			}
		}

		private void OnDeviceNameMessageReceived(DeviceNameMessage message)
		{
			// Name messages for other devices are ignored, so renaming another speaker does not
			// change this screen.
			if (message.Device.Id == Device.Id)
			{
				DeviceName = message.DeviceName;
			}
		}
		/// <summary>
		/// The target view model receives this device through a deviceId navigation parameter.
		/// </summary>
		private void OnNavigateToDeviceConfigPage<T>() where T : ViewModelBase
		{
			ShowViewModel<T>(new { deviceId = Device.Id });
		}

		/// <summary>
		/// Builds a one-entry update list for this device from the stored URI and passes it as a
		/// JSON string in jsonUpdates. If no update event has arrived yet, UpdateUri is null.
		/// </summary>
		private void OnNavigateToFirmwareUpdatePage()
		{
			var eventArgs = new List<FirmwareCheckResponse>();
			eventArgs.Add(new FirmwareCheckResponse
			{
				DeviceId = Device.Id,
				UpdateUri = _firmwareUpdateUri
			});
			var _args = JsonConvert.SerializeObject(new FirmwareUpdateEventArgs(eventArgs));

			ShowViewModel<FirmwareUpdateViewModel>(new { jsonUpdates = _args });
		}

		/// <summary>
		/// The dialog starts from the current display name. A cancel that surfaces as
		/// OperationCanceledException leaves the name as it was, and OK goes through
		/// UpdateDeviceName, which skips an unchanged name.
		/// </summary>
		private async Task OnRenameDeviceCommand()
		{
			try
			{
				var text = await Dialog.GetInput(
					Translation.speaker_settings_renamedialog_title,
					Translation.speaker_settings_renamedialog_body,
					Translation.general_ok,
					Translation.general_cancel,
					Device.DisplayName);

				UpdateDeviceName(text);
			}
			catch (OperationCanceledException)
			{

			}
		}

		/// <summary>
		/// Called from both the switch row and the FirmwareAutoUpdate setter. It only sends the
		/// command to the device.
		/// </summary>
		private void UpdateFirmwareUpdateMode(bool autoUpdate)
		{
			_audioDeviceManager.SendCommand(new Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.SetFirmwareUpdateModeDeviceCommand(autoUpdate), Device);
		}

		private void UpdateAutoPowerOff(bool enabled)
		{
			_audioDeviceManager.SendCommand(new Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia.SetAutoPowerStateCommand(enabled), Device);
		}

		/// <summary>
		/// The flag is set before the await so that, when this screen reappears after the flow,
		/// OnAppearing can close it. FTU home then opens marked as reentering from the app.
		/// </summary>
		private async Task ChangeDeviceWifi()
		{
			_wifiChangeStarted = true;
			await _ftuState.ChangeSpeakerWifi(Device);
			ShowViewModel<FtuHomeViewModel>(new { reenteringFlowFromApp = true });
		}

		private Task CheckFirmwareVersion()
		{
			// Without a software version there is nothing to compare, so the check is skipped with
			// a completed task. Otherwise it waits one second first, then checks with 24 hours
			// between checks and a prompt allowed even when one was shown before.
			return Device.SoftwareVersion == null ? Task.FromResult(0) : Task.Delay(1000).ContinueWith(t => _firmwareUpdateCheck.CheckForUpdates(Device, 24, onlyPromptOnce: false));
		}

		/// <summary>
		/// Adds the update row, or keeps the existing one, and stores the URI that
		/// OnNavigateToFirmwareUpdatePage will send.
		/// </summary>
		private void OnFirmwareUpdateAvailable(object sender, FirmwareCheckResponse update)
		{
			AddFirmwareUpdateButton();
			_firmwareUpdateUri = update.UpdateUri;
		}

		private void OnFirmwarePromptAvailable(object sender, FirmwareCheckResponse update)
		{
			// The handler detaches at once, so one hook gives at most one call. The next
			// OnAppearing hooks it again, and then _firmwarePromptShown blocks a second dialog.
			_firmwareUpdateCheck.FirmwarePromptAvailable -= OnFirmwarePromptAvailable;

			if (!_firmwarePromptShown)
			{
				_firmwarePromptShown = true;
				AddFirmwareUpdateButton();
				_firmwareUpdateUri = update.UpdateUri;

				// The dialog must run on the main thread because this event may come from the
				// background check. Choosing OK opens the update page with the URI stored just
				// above.
				Dispatcher.RequestMainThreadAction(async () =>
				{
					var updatePrompt = await _dialog.Confirm(Translation.firmware_update_updatedialog_title, Translation.firmware_update_updatedialog_body, Translation.general_ok, Translation.general_cancel);
					if (updatePrompt)
					{
						OnNavigateToFirmwareUpdatePage();
					}
				});
			}
		}

		private void AddFirmwareUpdateButton()
		{
			// The flag is set synchronously, so if both firmware events arrive only one row is
			// created.
			if (!_firmwareButtonAdded)
			{
				_firmwareButtonAdded = true;
				_updateButton = new TwoButtonsSettingsItem(Translation.speaker_settings_updatefirmware_button, UpdateFirmwareCommand, null, null);
				// The queued lambda adds its own button, and none if the screen has gone meanwhile.
				var button = _updateButton;
				// If RemoveFirmwareUpdateButton clears or replaces _updateButton before this runs,
				// the reference check fails and nothing is added.
				InvokeOnMainThread(() => { if (_updateButton == button) ConfigItemsList.Add(button); });
			}
		}

		private void RemoveFirmwareUpdateButton()
		{
			// The flag is cleared on every disappearance, so the next appearance can add a fresh
			// row if an update is still reported.
			if (_firmwareButtonAdded)
			{
				_firmwareButtonAdded = false;
				if (_updateButton != null)
				{
					// The removal is queued on the main thread while the field is cleared right
					// away, so the queued lambda works on a local copy of the button.
					var button = _updateButton;
					InvokeOnMainThread(() => ConfigItemsList.Remove(button));
					_updateButton = null;
				}
			}
		}
	}
}
