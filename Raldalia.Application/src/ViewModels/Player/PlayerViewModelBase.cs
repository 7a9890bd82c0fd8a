/*
 * Mirrors one player's state in bindable properties for a player screen: track text, artwork,
 * play/pause/busy flags, the active audio input and which controls are offered. OnAppearing
 * subscribes to the player's events and to messenger messages, then pulls the current state and
 * track, because anything raised before subscribing would be missed. Player events and input
 * messages flow into UpdateTrackAsync, UpdatePlayerState and OnSourceChanged, which share _source
 * to decide external-input mode, track-name overrides and whether skipping is allowed.
 * Notifications for values read straight from the player are batched through a cooldown timer in
 * RaisePlayerPropertyChanged, so a burst of events yields one round of PropertyChanged calls.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Domain.DeltaModule.Model.Radio;
using Teltetec.Core.Domain.DeltaModule.Model.SettingStates;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using Teltetec.Core.Infrastructure.Utilities.Time;
using Raldalia.Core.Domain.Strings;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.WeakSubscription;
using MvvmCross.Plugins.Messenger;

namespace Raldalia.Application.ViewModels.Player {
	public abstract partial class PlayerViewModelBase : ViewModelBase, IDisposable {
		private readonly IServiceAccounts _serviceAccounts;
		/// <summary>
		/// Fed by Receive and awaited by Wait in RaisePlayerPropertyChanged to collapse bursts of
		/// change notifications into one batch.
		/// </summary>
		private readonly ICooldownTimer _propertyChangedCooldown;

		private string _trackName;
		private string _artistName;
		private string _serviceName;
		private string _serviceId;
		private string _imageUri;
		private bool _isPlaying;
		private bool _paused;
		private bool _showSpotifyLogo;
		private bool _highQuality;
		private ServiceContent _serviceArtist;
		private RaldaliaAudioSource? _source;
		/// <summary>
		/// False disables both skip commands whatever the player reports; null defers to the
		/// player. Set by OnSourceChanged from the input in use.
		/// </summary>
		private bool? _sourceSkipOverride;
		/// <summary>
		/// True while a batched notification is waiting on the cooldown, so further calls only feed
		/// the timer and return.
		/// </summary>
		private bool _cooldownActive;

		private MvxCommand _pauseCommand;
		private MvxCommand _playCommand;
		private MvxCommand _skipTrackCommand;
		private MvxCommand _skipPreviousTrackCommand;

		private MvxWeakEventSubscription<IPlayer, Track> _trackChanged;
		private MvxWeakEventSubscription<IPlayer, PlayerState> _stateChanged;
		private MvxWeakEventSubscription<IPlayer> _playbackStopped;
		private MvxWeakEventSubscription<IPlayer, IPlayer> _playerChanged;
		private IDisposable _sourceChanged;
		private IDisposable _deviceNameChanged;

		protected PlayerViewModelBase(IServiceAccounts serviceAccounts) {
			_serviceAccounts = serviceAccounts;
			_propertyChangedCooldown = new CooldownTimer(TimeSpan.FromMilliseconds(111), TimeSpan.FromMilliseconds(250));
		}

		public string ArtistName {
			get { return _artistName; }
			set { SetProperty(ref _artistName, value); }
		}

		public string TrackName {
			get { return _trackName; }
			set { SetProperty(ref _trackName, value); }
		}

		public string ServiceName {
			get { return _serviceName; }
			set { SetProperty(ref _serviceName, value); }
		}

		public string ServiceId {
			get { return _serviceId; }
			set { SetProperty(ref _serviceId, value); }
		}

		public string ImageUri {
			get { return _imageUri; }
			set { SetProperty(ref _imageUri, value); }
		}

		public bool IsPlaying {
			get { return _isPlaying; }
			set { SetProperty(ref _isPlaying, value); }
		}

		public bool Paused {
			get { return _paused; }
			set { SetProperty(ref _paused, value); }
		}

		public bool HighQuality {
			get { return _highQuality; }
			set { SetProperty(ref _highQuality, value); }
		}

		public bool ShowSpotifyLogo {
			get { return _showSpotifyLogo; }
			set { SetProperty(ref _showSpotifyLogo, value); }
		}

		/// <summary>
		/// Computed with no setter, so UpdateTrackAsync and UpdatePlayerState raise "ShowArtwork"
		/// by name whenever one of its inputs may have changed.
		/// </summary>
		public bool ShowArtwork {
			get { return !IsBusy && !ShowSpotifyLogo && !IsPlayingExternalSource() && ImageUri != null; }
		}

		public ServiceContent ServiceArtist {
			get { return _serviceArtist; }
			set { SetProperty(ref _serviceArtist, value); }
		}

		public RaldaliaAudioSource? Source {
			get { return _source; }
			set { SetProperty(ref _source, value); }
		}

		/// <summary>
		/// Example: with HDMI selected the override is false, so this returns false even if
		/// Player.SupportsSkip is true.
		/// </summary>
		public bool SupportsSkip {
			get { return _sourceSkipOverride ?? Player.SupportsSkip; }
		}

		public bool SupportsSkipPrevious {
			get { return _sourceSkipOverride ?? Player.SupportsSkipPrevious; }
		}

		public bool SupportsAirPlay {
			get { return Player.SupportsAirPlay; }
		}

		public bool SupportsLike {
			get { return Player.SupportsLike; }
		}

		public bool SupportsDislike {
			get { return Player.SupportsDislike; }
		}

		/// <summary>
		/// Read live from the player; views learn of changes only through
		/// RaisePlayerPropertyChanged or OnDeviceNameChanged.
		/// </summary>
		public string DeviceName {
			get { return Player.DeviceName; }
		}

		public string SourceName {
			get { return Player.SourceName; }
		}

		/// <summary>
		/// Created on first access and cached, so bindings and RaiseCanExecuteChanged calls always
		/// target the same instance.
		/// </summary>
		public MvxCommand PlayCommand {
			get { return _playCommand ?? (_playCommand = new MvxCommand(() => Player.Play())); }
		}

		public MvxCommand PauseCommand {
			get { return _pauseCommand ?? (_pauseCommand = new MvxCommand(() => Player.Pause())); }
		}

		// Skipping is offered only while the player or the input allows it; the batched property
		// notification raises CanExecuteChanged when that changes.
		public MvxCommand SkipTrackCommand {
			get { return _skipTrackCommand ?? (_skipTrackCommand = new MvxCommand(() => Player.SkipNext(), SkipTrackCommand_CanExecute)); }
		}

		public MvxCommand SkipPreviousTrackCommand {
			get { return _skipPreviousTrackCommand ?? (_skipPreviousTrackCommand = new MvxCommand(() => Player.SkipPrevious(), SkipPreviousTrackCommand_CanExecute)); }
		}
		
		/// <summary>
		/// Each subscription is created only when its field is null, so appearing again does not
		/// add duplicate handlers; after Dispose nulls the fields they are created anew.
		/// </summary>
		public override Task OnAppearing() {
			if (_trackChanged == null) {
				Logger.Debug("New subscriptions to player events");
			}

			_trackChanged = _trackChanged ?? Player.WeakSubscribe<IPlayer, Track>("TrackChanged", OnTrackChanged);
			_stateChanged = _stateChanged ?? Player.WeakSubscribe<IPlayer, PlayerState>("PlayerStateChanged", OnPlayerStateChanged);
			_playbackStopped = _playbackStopped ?? Player.WeakSubscribe<IPlayer>("PlaybackStopped", OnPlaybackStopped);
			_playerChanged = _playerChanged ?? Player.WeakSubscribe<IPlayer, IPlayer>("PlayerChanged", OnPlayerChanged);
			_sourceChanged = _sourceChanged ?? Mvx.Resolve<IMvxMessenger>().Subscribe<SourceMessage>(OnSourceChanged);
			_deviceNameChanged = _deviceNameChanged ?? Mvx.Resolve<IMvxMessenger>().Subscribe<DeviceNameMessage>(OnDeviceNameChanged);

			UpdatePlayerState(Player.PlayerState);

			Logger.Debug(string.Format("Updating Track in {0}.OnAppearing", GetType().Name));
			// UpdateTrackAsync is async void and not awaited, so OnAppearing can finish before the
			// service name is filled in.
			UpdateTrackAsync(Player.GetCurrentPlayingTrack());

			return base.OnAppearing();
		}

		/// <summary>
		/// Nulls the released fields so a later OnAppearing subscribes again instead of reusing
		/// disposed subscriptions.
		/// </summary>
		public void Dispose() {
			Logger.Debug("Disposing of player event subscriptions");
			_trackChanged?.Dispose();
			_stateChanged?.Dispose();
			_playbackStopped?.Dispose();
			_playerChanged?.Dispose();
			_sourceChanged?.Dispose();

			_trackChanged = null;
			_stateChanged = null;
			_playbackStopped = null;
			_playerChanged = null;
			_sourceChanged = null;
		}

		protected virtual void OnTrackChanged(object sender, Track track) {
			UpdateTrackAsync(track);
			RaisePlayerPropertyChanged().IgnoreResult();
		}

		protected virtual void OnPlayerStateChanged(object sender, PlayerState state) {
			UpdatePlayerState(state);
		}

		protected virtual void OnPlaybackStopped(object sender, EventArgs e) {

		}

		protected virtual void OnPlayerChanged(object sender, IPlayer player) {
			// Cleared through the field, bypassing the setter; the batched notification below
			// raises "Source" for views.
			_source = null;

			RaisePlayerPropertyChanged().IgnoreResult();
		}

		protected virtual void OnTrackNulled() {}

		/// <summary>
		/// Source falls back to the device's own input when the argument is null, but the skip
		/// override and name override use the argument as given. Setting Source also updates
		/// _source, which IsPlayingExternalSource reads. Example: HDMI sets the override to false,
		/// switches the player to external mode, shows the HDMI label as track name and raises the
		/// null-track path.
		/// </summary>
		protected virtual RaldaliaAudioSource OnSourceChanged(RaldaliaAudioSource? source) {
			Source = source ?? Player.CurrentDevice?.Source;

			// Unknown disables skipping too, although IsPlayingExternalSource does not count it as
			// external.
			switch (source) {
				case RaldaliaAudioSource.Unknown:
				case RaldaliaAudioSource.Aux:
				case RaldaliaAudioSource.Optical:
				case RaldaliaAudioSource.HDMI:
					_sourceSkipOverride = false;
					break;
				default:
					_sourceSkipOverride = null;
					break;
			}

			var usingExternalSource = IsPlayingExternalSource();
			Player.SetExternalMode(usingExternalSource);
			// With a null argument the override falls back to _source.
			TrackName = OverrideTrackNameFromSource(Player.GetCurrentPlayingTrack()?.Name, source);

			if (usingExternalSource) {
				// The null path only raises ShowArtwork and calls OnTrackNulled; it does not clear
				// the existing track fields.
				UpdateTrackAsync(null);
			}

			RaisePlayerPropertyChanged().IgnoreResult();

			return Source ?? RaldaliaAudioSource.Unknown;
		}

		/// <summary>
		/// False for a null track; otherwise every one of name, artist and artwork URI must match
		/// exactly.
		/// </summary>
		protected bool IsSameTrack(Track track, string name, string artistName, string imageUri) {
			return track != null && name == track.Name && artistName == track.ArtistName && imageUri == ImageUriFromTrack(track);
		}

		protected string ImageUriFromTrack(Track track) {
			// Null when the track has no image set or no largest image.
			return track.ImageUrl?.Biggest?.ToString();
		}

		/// <summary>
		/// Each non-null track re-applies the current input through OnSourceChanged before
		/// comparing, so skip and external mode stay in step with the input.
		/// </summary>
		private async void UpdateTrackAsync(Track track) {
			if (track == null) {
				Logger.Debug(string.Format("Updating Track in {0}: Track nulled", GetType().Name));

				RaisePropertyChanged("ShowArtwork");
				OnTrackNulled();
				return;
			}

			ShowSpotifyLogo = Player.IsSpotifyConnect;

			OnSourceChanged(_source);

			Logger.Debug(string.Format("Updating Track in {0}: {1}", GetType().Name, track));

			// Returns early for the same track, skipping the service lookup below.
			if (IsSameTrack(track, TrackName, ArtistName, ImageUri)) return;

			TrackName = OverrideTrackNameFromSource(track.Name);
			ArtistName = track.ArtistName;
			ImageUri = ImageUriFromTrack(track);
			// Tracks with no service id while Spotify Connect is active are treated as "spotify".
			ServiceId = track.Service ?? (Player.IsSpotifyConnect ? "spotify" : null);

			var serviceAccounts = await _serviceAccounts.GetServices();
			// Null if the account list is null or no account has this ServiceId.
			ServiceName = serviceAccounts?.FirstOrDefault(x => x.ServiceId == ServiceId)?.Name;
			ServiceArtist = track?.Artists?.FirstOrDefault();

			// True only for codec "FLAC" in any letter case; a null codec compares as less than
			// "FLAC" and gives false.
			HighQuality = string.Compare(track.Codec, "FLAC", StringComparison.OrdinalIgnoreCase) == 0;

			RaisePropertyChanged("DeviceName");
			RaisePropertyChanged("ShowArtwork");
		}

		private void OnSourceChanged(SourceMessage message) {
			// Messages about other devices are ignored. _source is set before the call so code
			// inside sees the new input even if the argument is null.
			if (message.Device.Id == Player.CurrentDevice?.Id) {
				_source = message.Source;
				OnSourceChanged(message.Source);
			}
		}

		/// <summary>
		/// Bluetooth and USB count as external here but keep skipping enabled, since
		/// OnSourceChanged does not disable it for them.
		/// </summary>
		private bool IsPlayingExternalSource() {
			switch (_source) {
				case RaldaliaAudioSource.Aux:
				case RaldaliaAudioSource.Bluetooth:
				case RaldaliaAudioSource.USB:
				case RaldaliaAudioSource.Optical:
				case RaldaliaAudioSource.HDMI:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// async void; the notification is raised 500 ms after the matching message.
		/// </summary>
		private async void OnDeviceNameChanged(DeviceNameMessage message) {
			if (message.Device.Id == Player.CurrentDevice?.Id) {
				await Task.Delay(500);

				RaisePropertyChanged("DeviceName");
			}
		}

		/// <summary>
		/// The first call in a burst sets the flag and awaits the cooldown; calls during the wait
		/// only Receive and return. Example: three events in quick succession lead to a single set
		/// of notifications once Wait completes.
		/// </summary>
		private async Task RaisePlayerPropertyChanged() {
			_propertyChangedCooldown.Receive();

			if (_cooldownActive) {
				return;
			}

			_cooldownActive = true;
			await _propertyChangedCooldown.Wait();
			_cooldownActive = false;

			RaisePropertyChanged("SupportsSkip");
			RaisePropertyChanged("SupportsSkipPrevious");
			RaisePropertyChanged("SupportsLike");
			RaisePropertyChanged("SupportsDislike");
			RaisePropertyChanged("ShowSpotifyLogo");
			RaisePropertyChanged("Source");
			RaisePropertyChanged("DeviceName");
			// Makes bound controls recheck SupportsSkip and SupportsSkipPrevious through the
			// CanExecute methods.
			SkipTrackCommand.RaiseCanExecuteChanged();
			SkipPreviousTrackCommand.RaiseCanExecuteChanged();
		}

		private bool SkipTrackCommand_CanExecute() {
			return SupportsSkip;
		}

		private bool SkipPreviousTrackCommand_CanExecute() {
			return SupportsSkipPrevious;
		}

		private void UpdatePlayerState(PlayerState state) {
			IsPlaying = state == PlayerState.Playing;
			// On an external input a stopped player is shown as paused.
			Paused = state == PlayerState.Paused || (IsPlayingExternalSource() && state == PlayerState.Stopped);

			if (!IsPlayingExternalSource() || IsBusy) {  //we should allow busy to update further so that spotify does not get stuck in a constantly buffering state
				// On an external input this can only clear an existing busy flag: with IsBusy
				// false and state Transitioning, IsBusy stays false.
				IsBusy = state == PlayerState.Transitioning;
			}

			RaisePlayerPropertyChanged().IgnoreResult();

			// Raised busy or not, so the artwork hides while busy and shows again after.
			RaisePropertyChanged("ShowArtwork");
		}

		/// <summary>
		/// Replaces the track name with a translated label for each external input; Unknown, null
		/// and streamed sources keep the given name.
		/// </summary>
		private string OverrideTrackNameFromSource(string trackName, RaldaliaAudioSource? source = null) {
			var sourceToCheck = source ?? _source;
			switch (sourceToCheck) {
				case RaldaliaAudioSource.Aux:
					return Translation.audio_source_aux;
				case RaldaliaAudioSource.HDMI:
					return Translation.audio_source_hdmi;
				case RaldaliaAudioSource.USB:
					return Translation.audio_source_usb;
				case RaldaliaAudioSource.Bluetooth:
					return Translation.audio_source_bluetooth;
				case RaldaliaAudioSource.Optical:
					return Translation.audio_source_optical;
				default:
					return trackName;
			}
		}
	}
}
