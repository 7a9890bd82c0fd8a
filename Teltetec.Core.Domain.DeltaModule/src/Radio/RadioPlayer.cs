/*
 * Follows the playback of one audio device, turning messenger replies into player state, track and
 * capability changes, and sending transport commands through the audio device manager. A device
 * becomes current through SetCurrentDevice, PlayRadioStation or PlayPresetStation, each of which
 * calls OnBecameCurrentPlayer. That method subscribes to five message types the first time only,
 * then asks the device for its play state, play data and source info. Each handler drops messages
 * whose device id differs from the current device's id. Player state changes go through a pending
 * value that UpdatePlayerState applies and then clears. Initialise restores the last-used device
 * from the cache: the first play data message from that device makes it current, or starts a
 * source-info check for external input or Bluetooth.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using Teltetec.Core.Domain.DeltaModule.DomainEvents;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Domain.DeltaModule.Model.SettingStates;
using Teltetec.Core.Infrastructure.Analytics.SchemaTypes;
using Teltetec.Core.Infrastructure.Caching;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.EventBus;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using MvvmCross.Plugins.Messenger;
using Newtonsoft.Json.Linq;

namespace Teltetec.Core.Domain.DeltaModule.Model.Radio
{
    public class RadioPlayer : IRadioPlayer
    {
        /// <summary>
        /// Cache key for the id of the last device made current. Initialise reads it and
        /// RecordLastDevice writes it.
        /// </summary>
        private const string LastUsedDeviceCacheKey = "lastUsedDevice";

        private readonly IMvxMessenger _messenger;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly ICacheManager _cache;

        /// <summary>
        /// Only Initialise creates this subscription, and only when a cached device id exists.
        /// SetCurrentDevice disposes it, so restoring stops once any device has become current.
        /// </summary>
        private MvxSubscriptionToken _playDataMessageToken;
        /// <summary>
        /// These five subscriptions are created once, in OnBecameCurrentPlayer, and are never
        /// disposed in this class.
        /// </summary>
        private MvxSubscriptionToken _playStateMessageToken;
        private MvxSubscriptionToken _playbackControlMessageToken;
        private MvxSubscriptionToken _playbackPlayDataMessageToken;
        private MvxSubscriptionToken _sourceChangedToken;
        private MvxSubscriptionToken _sourcePlaybackControlMessageToken;
        private MvxSubscriptionToken _sourceInfoToken; // used for recovering last-used-device state
        
        private Track _currentTrack;
        private PlayerState _playerState;

        private AudioDevice _device;
        /// <summary>
        /// Set before a command is sent, or when a state arrives. UpdatePlayerState copies it into
        /// PlayerState only if it isn't NotSet and the operation succeeded, and always resets it to
        /// NotSet afterwards.
        /// </summary>
        private PlayerState _pendingPlayerState;
        private string _currentProviderName;
        private string _sourceName;
        /// <summary>
        /// Guards OnBecameCurrentPlayer so the five subscriptions are made only on the first call.
        /// </summary>
        private bool _isSubscribed;

        private bool _isInitialised;

        /// <summary>
        /// Null after RecordLastDevice runs, so the restore handlers ignore every later message
        /// once a device has been chosen.
        /// </summary>
        private string _lastUsedDeviceId;

        private JObject _currentPlayData;
        private AnalyticsPlayable _currentPlayable;
        private string _currentPlayableId;
        /// <summary>
        /// In external mode, transport controls are sent as source commands, and state comes from
        /// source info messages rather than playback control replies.
        /// </summary>
        private bool _externalMode;

        public RadioPlayer(IAudioDeviceManager audioDeviceManager, IMvxMessenger messenger, ICacheManager cache)
        {
            _audioDeviceManager = audioDeviceManager;
            _cache = cache;
            _messenger = messenger;
        }

        public event EventHandler PlaybackStopped;
        public event EventHandler<PlayerState> PlayerStateChanged;
        public event EventHandler<Track> TrackChanged;
        public event EventHandler<IPlayer> PlayerChanged;

        public AudioDevice CurrentDevice => _device;

        public PlayerState PlayerState
        {
            get => _playerState;
            // Raises PlayerStateChanged on every set, even when the value is unchanged. Stopped
            // also raises PlaybackStopped.
            set
            {
                _playerState = value;
                PlayerStateChanged?.Invoke(this, _playerState);

                if (value == PlayerState.Stopped)
                {
                    PlaybackStopped?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool IsInternetRadioStation { get; private set; }
        /// <summary>
        /// With no track, or a track without controls, skipping is assumed to be allowed.
        /// </summary>
        public virtual bool SupportsSkip => _currentTrack?.Controls?.CanSkipNext ?? true;
        public virtual bool SupportsSkipPrevious => _currentTrack?.Controls?.CanSkipPrev ?? true;
        /// <summary>
        /// Liking needs a track with a non-empty Type, and is never offered for internet radio or
        /// Spotify Connect.
        /// </summary>
        public virtual bool SupportsLike => !IsInternetRadioStation && !IsSpotifyConnect && !string.IsNullOrEmpty(_currentTrack?.Type);
        public virtual bool SupportsDislike => !IsInternetRadioStation && !IsSpotifyConnect && !string.IsNullOrEmpty(_currentTrack?.Type);
        public bool SupportsAirPlay => false;
        public bool IsSpotifyConnect { get; private set; }
        public bool CanPresetSpotifyPlaylist { get; private set; }
        public string SourceName => _sourceName;
        /// <summary>
        /// Prefers the zone display name over the device display name. Null when there is no
        /// device.
        /// </summary>
        public string DeviceName => _device?.ZoneDisplayName ?? _device?.DisplayName;
        public string DeviceId => _device?.Id;
        public string PlayableId => _currentPlayableId;
        /// <summary>
        /// UpdatePlayData calls this to load the analytics playable for the "teltetec" provider.
        /// When it is null, no lookup happens.
        /// </summary>
        public Func<string, Task<AnalyticsPlayable>> GetPlayContextForAnalyticsAction { get; set; }
        public virtual string Service { get; private set; }

        /// <summary>
        /// Runs once. The flag is set before the await, so a second call made during the cache read
        /// returns at once. A missing cache entry yields null. Only a non-empty id subscribes to
        /// play data, which OnPlayDataMessageReceived uses to restore that device.
        /// </summary>
        public async Task Initialise()
        {
            if (!_isInitialised)
            {
                _isInitialised = true;

                _lastUsedDeviceId = await _cache.Cache.GetOrCreateObject<string>(LastUsedDeviceCacheKey, () => null);

                if (!string.IsNullOrEmpty(_lastUsedDeviceId))
                {
                    _playDataMessageToken = _playDataMessageToken ?? _messenger.Subscribe<PlayDataMessage>(OnPlayDataMessageReceived);
                }
            }
        }

        public Track GetCurrentPlayingTrack()
        {
            return _currentTrack;
        }

        /// <summary>
        /// In external mode the pending state is left unset, because the state comes later from
        /// source info. Otherwise Paused is recorded and is applied only when a
        /// PlaybackControlMessage for this device reports success.
        /// </summary>
        public void Pause()
        {
            if (_externalMode)
            {
                _audioDeviceManager.SendCommand(new SourcePlayControlDeviceCommand(SourcePlayControlDeviceCommand.Command.Pause), _device);
            }
            else
            {
                _pendingPlayerState = PlayerState.Paused;
                _audioDeviceManager.SendCommand(PlaybackControlDeviceCommand.CreatePauseCommand(), _device);
            }
        }

        public void Play()
        {
            if (_externalMode)
            {
                _audioDeviceManager.SendCommand(new SourcePlayControlDeviceCommand(SourcePlayControlDeviceCommand.Command.Play), _device);
            }
            else
            {
                _pendingPlayerState = PlayerState.Playing;
                _audioDeviceManager.SendCommand(PlaybackControlDeviceCommand.CreatePlayCommand(), _device);
            }
        }

        /// <summary>
        /// Skips set no pending state. The reply's UpdatePlayerState call therefore finds NotSet
        /// and changes nothing.
        /// </summary>
        public void SkipNext()
        {
            if (_externalMode)
            {
                _audioDeviceManager.SendCommand(new SourcePlayControlDeviceCommand(SourcePlayControlDeviceCommand.Command.Next), _device);
            }
            else
            {
                _audioDeviceManager.SendCommand(PlaybackControlDeviceCommand.CreateSkipNextCommand(), _device);
            }
        }

        public void SkipPrevious()
        {
            if (_externalMode)
            {
                _audioDeviceManager.SendCommand(new SourcePlayControlDeviceCommand(SourcePlayControlDeviceCommand.Command.Previous), _device);
            }
            else
            {
                _audioDeviceManager.SendCommand(PlaybackControlDeviceCommand.CreateSkipPrevCommand(), _device);
            }
        }

        /// <summary>
        /// The playable can still be null here while the async analytics lookup started in
        /// UpdatePlayData is running.
        /// </summary>
        public virtual void Like()
        {
            EventBus.Raise(new LikedRadioStationSongEvent(_currentPlayable, null, _currentProviderName, _currentPlayData));
        }

        /// <summary>
        /// Skips first when skipping is supported, then raises the dislike event with the values of
        /// the track being disliked.
        /// </summary>
        public virtual void Dislike()
        {
            if (SupportsSkip)
            {
                SkipNext();
            }
            
            EventBus.Raise(new DislikedRadioStationSongEvent(_currentPlayable, null, _currentProviderName, _currentPlayData));
        }

        public virtual void Undislike()
        {
            EventBus.Raise(new UndislikedRadioStationSongEvent(_currentPlayable, null, _currentProviderName, _currentPlayData));
        }

        public virtual void Unlike()
        {
            EventBus.Raise(new UnlikedRadioStationSongEvent(_currentPlayable, null, _currentProviderName, _currentPlayData));
        }

        /// <summary>
        /// Does nothing when the mode is unchanged. Entering external mode requests source info so
        /// OnSourceInfo can set the state. Leaving sends nothing.
        /// </summary>
        public void SetExternalMode(bool external)
        {
            if (_externalMode == external)
                return;

            _externalMode = external;

            if (_externalMode)
            {
                _audioDeviceManager.SendCommand(new GetSourceInfoDeviceCommand(), _device);
            }
        }

        /// <summary>
        /// Unless forced, a device without track data is ignored. A new device, or a forced call,
        /// takes the device's track, service and play state. The same device unforced only repeats
        /// the subscription and queries in OnBecameCurrentPlayer.
        /// </summary>
        public void SetCurrentDevice(AudioDevice device, bool force)
        {
            Logger.Debug($"RadioPlayer:SetCurrentDevice: force? {force}");

            if (!force && device.PlayingTrackData == null)
            {
                return;
            }

            _playDataMessageToken?.Dispose(); 
            _playDataMessageToken = null;

            if (device.Id != _device?.Id || force)
            {
                _currentTrack = device.PlayingTrackData;
                Service = device.PlayingTrackData?.Service;
                _device = device;

                // The cache write is not awaited, so it may finish after the rest of this method.
                RecordLastDevice(device.Id).IgnoreResult();

                OnBecameCurrentPlayer();

                OnTrackChanged(_currentTrack);
                // Playing maps to Playing and any other PlayingState maps to Paused. The result is
                // applied at once as a successful update.
                _pendingPlayerState = _device.PlayingState == PlayingState.Playing ? PlayerState.Playing : PlayerState.Paused;
                UpdatePlayerState(true);
            }
            else
            {
                OnBecameCurrentPlayer();
            }
        }

        /// <summary>
        /// Leaves the track and state unchanged. They arrive later through play data and play state
        /// messages after the play command.
        /// </summary>
        public void PlayRadioStation(AudioDevice device, string name, string id, string description, string imageUrl, string channelCode, string token)
        {
            _currentProviderName = channelCode;
            _device = device;

            RecordLastDevice(device.Id).IgnoreResult();

            OnBecameCurrentPlayer();

            _audioDeviceManager.SendCommand(PlayChannelDeviceCommand.CreatePlayRadioStationCommand(id, name, channelCode, token), device);
            
        }

        /// <summary>
        /// The device is looked up by id, and _device.Id is read afterwards, so the lookup must
        /// find a device.
        /// </summary>
        public void PlayPresetStation(string deviceId, DevicePreset preset, string radioProviderName)
        {
            _currentProviderName = radioProviderName;
            _device = _audioDeviceManager.GetDeviceById(deviceId);
            
            RecordLastDevice(deviceId).IgnoreResult();

            OnBecameCurrentPlayer();
            
            _audioDeviceManager.PlayFavourite(_device.Id, preset.PresetId);
        }

        protected virtual void OnTrackChanged(Track track)
        {
            TrackChanged?.Invoke(this, track);
        }

        /// <summary>
        /// The reported state is applied at once, replacing any pending state from Play or Pause.
        /// </summary>
        private void OnPlayStateChanged(PlayStateChangedMessage playerStateMessage)
        {
            if (_device?.Id != playerStateMessage.Device.Id)
            {
                return;
            }

            _pendingPlayerState = playerStateMessage.PlayerState;
            UpdatePlayerState(true);
        }

        /// <summary>
        /// A failed command discards the pending state from Play or Pause. It is still cleared.
        /// </summary>
        private void OnPlaybackControlMessage(PlaybackControlMessage msg)
        {
            if (_device?.Id != msg.Device.Id)
            {
                return;
            }

            UpdatePlayerState(msg.Succeeded);
        }

        /// <summary>
        /// Example: Pause sets Paused, then a reply with true sets PlayerState to Paused and the
        /// pending value back to NotSet. A reply with false only resets the pending value.
        /// </summary>
        private void UpdatePlayerState(bool succeeded)
        {
            if (succeeded && _pendingPlayerState != PlayerState.NotSet)
            {
                PlayerState = _pendingPlayerState;
            }

            _pendingPlayerState = PlayerState.NotSet;
        }
        
        /// <summary>
        /// Provider, raw play data and the radio flag update on every message for the current
        /// device. Track, source name, service, preset flag and the analytics lookup update only
        /// when a non-null track differs from the current one by Equals.
        /// </summary>
        private void UpdatePlayData(PlayDataMessage playData)
        {
            Logger.Debug($"RadioPlayer:UpdatePlayData: {playData}");

            if (_device?.Id != playData.Device.Id)
            {
                Logger.Debug($"RadioPlayer:UpdatePlayData: Failing device check");
                return;
            }

            _currentProviderName = playData.Provider;

            var newTrack = playData.AsTrack();
            _currentPlayData = playData.RawPlayObject;
            IsInternetRadioStation = playData.IsRadioStation;
            
            Logger.Debug($"RadioPlayer:UpdatePlayData: {newTrack}");

            if (newTrack != null && !newTrack.Equals(_currentTrack))
            {
                Logger.Debug($"RadioPlayer:UpdatePlayData: Need to change track");
                
                _currentTrack = newTrack;
                _sourceName = playData.Title;

                Service = _currentTrack.Service;

                CanPresetSpotifyPlaylist = playData.IsPlayPresetAvailable;
                // The "channel" provider always allows presets, whatever the message says.
                if (playData.Provider == "channel")
                {
                    // If this player is the teltetec channel player, we can set presets regardless
                    Logger.Debug($"[Core.Domain.DeltaModule] ----------- playing channel type ,CanPresetSpotifyPlaylist = true");
                    CanPresetSpotifyPlaylist = true;
                }
                else
                {
                    Logger.Debug(
                        $"[Core.Domain.DeltaModule] ----------- playing type:{playData.Provider}, CanPreset: {CanPresetSpotifyPlaylist}");
                }

                if (GetPlayContextForAnalyticsAction != null)
                {
                    // Case-insensitive match on the provider name. A new playable id clears the
                    // old playable first, so events raised before the lookup finishes carry null
                    // instead of the previous playable.
                    if (_currentProviderName?.ToLower() == "teltetec" &&
                        _currentPlayableId != playData.Id)
                    {
                        _currentPlayableId = playData.Id;
                        _currentPlayable = null;

                        // The lookup runs unawaited on the thread pool and stores its result in
                        // _currentPlayable when it completes.
                        Task.Run(async () =>
                        {
                            return _currentPlayable = await GetPlayContextForAnalyticsAction(playData.Id);
                        });
                    }
                }

                Logger.Debug($"RadioPlayer:UpdatePlayData: Raise track change");

                OnTrackChanged(_currentTrack);
                // A pending Play or Pause is also applied when a new track arrives.
                UpdatePlayerState(true);
            }
        }

        /// <summary>
        /// Runs every time a device becomes current. The queries target _device, so it must be
        /// assigned first. PlayerChanged passes this player as its argument.
        /// </summary>
        private void OnBecameCurrentPlayer()
        {
            Logger.Debug("RadioPlayer:OnBecameCurrentPlayer");

            if (!_isSubscribed)
            {
                _playStateMessageToken = _playStateMessageToken ?? _messenger.Subscribe<PlayStateChangedMessage>(msg => OnPlayStateChanged(msg));
                _playbackControlMessageToken = _playbackControlMessageToken ?? _messenger.Subscribe<PlaybackControlMessage>(msg => OnPlaybackControlMessage(msg));
                // Separate from _playDataMessageToken, so both play data handlers run until
                // SetCurrentDevice disposes the restore subscription.
                _playbackPlayDataMessageToken = _playbackPlayDataMessageToken ?? _messenger.Subscribe<PlayDataMessage>(msg => UpdatePlayData(msg));
                _sourceChangedToken = _sourceChangedToken ?? _messenger.Subscribe<SourceInfoMessage>(OnSourceInfo);
                _sourcePlaybackControlMessageToken = _sourcePlaybackControlMessageToken ?? _messenger.Subscribe<SourcePlaybackControlMessage>(OnSourcePlaybackControl);

                _isSubscribed = true;
            }

            _audioDeviceManager.SendCommand(new GetPlayStateDeviceCommand(), _device);
            _audioDeviceManager.SendCommand(new GetPlayDataCommand(), _device);
            _audioDeviceManager.SendCommand(new GetSourceInfoDeviceCommand(), _device);

            PlayerChanged?.Invoke(this, this);

            EventBus.Raise(new AudioDeviceFocusEvent());
        }

        /// <summary>
        /// IsSpotifyConnect is updated for every source, and TrackChanged is raised again so
        /// listeners re-read the like and dislike support. Player state is taken from source info
        /// only in external mode.
        /// </summary>
        private void OnSourceInfo(SourceInfoMessage msg)
        {
            if (_device?.Id != msg.Device.Id)
            {
                return;
            }

            IsSpotifyConnect = msg.AudioSourceInfo.Source == AudioSource.Spotify;

            // Force track refresh
            if (_currentTrack != null)
            {
                OnTrackChanged(_currentTrack);
            }

            if (!_externalMode)
                return;

            Logger.Debug($"External source info: {msg.AudioSourceInfo.Source} {msg.AudioSourceInfo.State}");
            // For external input Connectable is treated as playing and Connected as paused; for
            // Bluetooth Connected means paused and A2DP streaming means playing.
            if (msg.AudioSourceInfo.Source == AudioSource.External)
            {
                // Any other state of the external source leaves the player state unchanged.
                if (msg.AudioSourceInfo.State == AudioSourceState.Connected)
                {
                    _pendingPlayerState = PlayerState.Paused;
                    UpdatePlayerState(true);
                }
                else if (msg.AudioSourceInfo.State == AudioSourceState.Connectable)
                {
                    _pendingPlayerState = PlayerState.Playing;
                    UpdatePlayerState(true);
                }
            }
            else if (msg.AudioSourceInfo.Source == AudioSource.BT)
            {
                // Any Bluetooth state other than Connected or A2DPStreaming leaves the player
                // state unchanged.
                if (msg.AudioSourceInfo.State == AudioSourceState.Connected)
                {
                    _pendingPlayerState = PlayerState.Paused;
                    UpdatePlayerState(true);
                }
                else if (msg.AudioSourceInfo.State == AudioSourceState.A2DPStreaming)
                {
                    _pendingPlayerState = PlayerState.Playing;
                    UpdatePlayerState(true);
                }
            }
        }

        /// <summary>
        /// A source control reply triggers a fresh source info query. OnSourceInfo then derives the
        /// new state.
        /// </summary>
        private void OnSourcePlaybackControl(SourcePlaybackControlMessage msg)
        {
            if (_device?.Id != msg.Device.Id)
            {
                return;
            }

            _audioDeviceManager.SendCommand(new GetSourceInfoDeviceCommand(), _device);
        }

        /// <summary>
        /// The id is cleared synchronously, before the write. This makes the restore handlers stop
        /// matching as soon as any device is chosen.
        /// </summary>
        private async Task RecordLastDevice(string id)
        {
            _lastUsedDeviceId = null;
            await _cache.Cache.InsertObject(LastUsedDeviceCacheKey, id);
        }

        /// <summary>
        /// Only a message from the cached device counts. A non-empty one makes that device current
        /// by force, which also disposes this subscription. An empty one starts a one-off
        /// source-info subscription and query.
        /// </summary>
        private void OnPlayDataMessageReceived(PlayDataMessage msg)
        {
            Logger.Debug($"RadioPlayer: Found {msg.Device.Id} last device used was {_lastUsedDeviceId}");

            if (_lastUsedDeviceId != null && msg.Device.Id == _lastUsedDeviceId) // Successful first message from the last cached device
            {
                if (!msg.IsEmpty) // Check that the device is playing
                {
                    _sourceName = msg.Title;
                    SetCurrentDevice(msg.Device, true);
                }
                else // Device is not playing, query the info to see if it's external
                {
                    _sourceInfoToken = _messenger.Subscribe<SourceInfoMessage>(OnLastUsedDeviceSourceInfoMessage);
                    _audioDeviceManager.SendCommand(new GetSourceInfoDeviceCommand(), msg.Device);
                }
            }
        }

        /// <summary>
        /// External input that is connected or connectable, or Bluetooth that is connected or
        /// streaming, turns on external mode directly and forces the device current. The
        /// subscription is disposed after the first message from the cached device, whatever its
        /// source. Messages from other devices return before the dispose, so it stays alive for
        /// them.
        /// </summary>
        private void OnLastUsedDeviceSourceInfoMessage(SourceInfoMessage msg)
        {
            if (_lastUsedDeviceId != msg.Device.Id)
                return;

            Logger.Debug($"Last-used device external source info: {msg.AudioSourceInfo.Source} {msg.AudioSourceInfo.State}");
            if (msg.AudioSourceInfo.Source == AudioSource.External)
            {
                if (msg.AudioSourceInfo.State == AudioSourceState.Connected || msg.AudioSourceInfo.State == AudioSourceState.Connectable)
                {
                    _externalMode = true;
                    SetCurrentDevice(msg.Device, true);
                }
            }
            else if (msg.AudioSourceInfo.Source == AudioSource.BT)
            {
                if (msg.AudioSourceInfo.State == AudioSourceState.Connected || msg.AudioSourceInfo.State == AudioSourceState.A2DPStreaming)
                {
                    _externalMode = true;
                    SetCurrentDevice(msg.Device, true);
                }
            }

            _sourceInfoToken?.Dispose();
            _sourceInfoToken = null;
        }
    }
}
