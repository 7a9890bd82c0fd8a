/*
 * Drives the now-playing screen for one audio device. OnAppearing looks up the device, subscribes
 * to volume messages, progress events and device-list changes, resumes the player and loads the
 * like state; OnDisappearing undoes those subscriptions, suspends the player and stops the volume
 * timer, so the two are meant to pair. App volume changes are sent to the device and time-stamped;
 * device volume messages are ignored for five seconds after the last one, while a three-second
 * timer re-sends the final value and then asks the device for its volume. Like and dislike update
 * the player and the taste profile.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Teltetec.ApplicationHelpers.Threading;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Domain.DeltaModule.Model.Radio;
using Teltetec.Core.Domain.DeltaModule.Model.SettingStates;
using Teltetec.Core.Domain.Playables.Model;
using Teltetec.Core.Domain.SearchBrowse.Playables.Api;
using Teltetec.Core.Domain.TasteProfile.Model;
using Teltetec.Core.Infrastructure.Analytics.SchemaTypes;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Logging;
using Raldalia.Application.Services;
using Raldalia.Application.ViewModels.SoundSettings;
using Raldalia.Core.Domain.Strings;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using Newtonsoft.Json;

namespace Raldalia.Application.ViewModels.Player
{
    public class PlayerViewModel : PlayerViewModelBase
    {
        /// <summary>
        /// Window after the app's last volume change during which device volume messages are
        /// ignored and the timer keeps running; 5 s is 50,000,000 ticks.
        /// </summary>
        private const int NumberSecondsToIgnoreMessagesAfterVolumeChange = 5;
        private const long TicksToWaitAfterVolumeChange = NumberSecondsToIgnoreMessagesAfterVolumeChange * TimeSpan.TicksPerSecond;
        /// <summary>
        /// After this much quiet following the last app change, the timer re-sends the latest
        /// volume once as a validation value.
        /// </summary>
        private const int NumberSecondsToResetVolumeAfterChange = 1;
        private const long TicksToResetAfterVolumeChange = NumberSecondsToResetVolumeAfterChange * TimeSpan.TicksPerSecond;
        /// <summary>
        /// Static, so every instance shares this lock; it guards creation of the volume timer.
        /// </summary>
        private static object _timerLock = new object();
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IMvxMessenger _messenger;
        private readonly ITasty _taste;
        private readonly IApi _api;
        private readonly IBackgroundThreading _threading;
        private readonly IAppLauncher _appLauncher;
        private MvxSubscriptionToken _token;
        private List<VolumeChange> _volumeChanges = new List<VolumeChange>();
        private AudioDevice _device;
        private int _volume;
        private string _progress;
        private string _duration;
        private bool _showFullScreenArtwork;
        private bool _isLiked;
        private bool _isDisliked;
        private bool _hideProgress;
        private bool _showAddToPreset;
        private bool _showMenuButton;
        private MvxCommand _showPlayerMenuCommand;
        private MvxCommand _likeTrackCommand;
        private MvxCommand _dislikeTrackCommand;
        private MvxCommand _openPlayerAppCommand;
        private string _currentProgressTrackRef;
        /// <summary>
        /// Counts zero-duration progress messages for the song in _currentProgressTrackRef; it
        /// restarts at zero whenever the song reference changes.
        /// </summary>
        private int _numberZeroDurationProgressMessagesForTrack;
        /// <summary>
        /// Tick time of the last app volume change; -1 means none is pending, and since both timing
        /// properties test for a value above zero, the initial 0 also reads as none.
        /// </summary>
        private long _ticksOfLastAppVolumeChange;
        private IDisposable _timerDisposable;
        private object _trackUpdateLock = new object();
        /// <summary>
        /// Marks that the validation volume was already sent for the current burst of changes;
        /// every new app change clears it.
        /// </summary>
        private bool _sentValidationVolume;

        public PlayerViewModel(IServiceAccounts serviceAccounts, IAudioDeviceManager audioDeviceManager,
            IMvxMessenger messenger, ITasty taste, IApi api, IBackgroundThreading threading, IAppLauncher appLauncher)
            : base(serviceAccounts)
        {
            _audioDeviceManager = audioDeviceManager;
            _messenger = messenger;
            _taste = taste;
            _api = api;
            _threading = threading;
            _appLauncher = appLauncher;

            // Lets the player obtain analytics play context through this view model's API request.
            Player.GetPlayContextForAnalyticsAction = GetPlayContext;
        }

        public MvxCommand ShowPlayerMenuCommand => _showPlayerMenuCommand ?? (_showPlayerMenuCommand = new MvxCommand(() =>
            ShowViewModel<PlayerMenuViewModel>()));

        public MvxCommand LikeTrackCommand => _likeTrackCommand ?? (_likeTrackCommand = new MvxCommand(OnLike));

        public MvxCommand DislikeTrackCommand => _dislikeTrackCommand ?? (_dislikeTrackCommand = new MvxCommand(OnDislike));

        public MvxCommand AddToPresetCommand => new MvxCommand(OnAddToPresetCommand);

        public MvxCommand OpenPlayerAppCommand => _openPlayerAppCommand ?? (_openPlayerAppCommand = new MvxCommand(OnOpenPlayerAppCommand));

        public AudioDevice Device
        {
            // The getter reads Player.Device rather than _device; the setter writes both so bound
            // views get a change notification.
            get { return Player.Device; }
            private set
            {
                Player.Device = value;
                SetProperty(ref _device, value);
            }
        }

        public int Volume
        {
            get { return _volume;  }
            // Every set, including one from the view binding, sends the value to the device;
            // device-originated updates write _volume directly instead, so they are not sent back.
            set
            {
                SetProperty(ref _volume, value);
                UpdateVolume(Volume);
            }
        }

        public string Progress
        {
            get { return _progress; }
            set { SetProperty(ref _progress, value); }
        }

        public string Duration
        {
            get { return _duration; }
            set { SetProperty(ref _duration, value); }
        }

        public bool HideProgress
        {
            get { return _hideProgress; }
            set { SetProperty(ref _hideProgress, value); }
        }

        public bool ShowFullScreenArtwork
        {
            get { return _showFullScreenArtwork; }
            set { SetProperty(ref _showFullScreenArtwork, value); }
        }

        public bool IsLiked
        {
            get { return _isLiked; }
            set { SetProperty(ref _isLiked, value); }
        }

        public bool IsDisliked
        {
            get { return _isDisliked; }
            set { SetProperty(ref _isDisliked, value); }
        }

        public bool ShowAddToPreset
        {
            get { return _showAddToPreset; }
            set { SetProperty(ref _showAddToPreset, value); }
        }

        public bool ShowMenuButton
        {
            get { return _showMenuButton; }
            set { SetProperty(ref _showMenuButton, value); }
        }

        private bool AppIsChangingVolume
        {
            get
            {
                // Example: a change at time T makes this true at T+3 s and false at T+6 s, because
                // the window is 5 s.
                if (_ticksOfLastAppVolumeChange > 0)
                    return (DateTime.UtcNow.Ticks - _ticksOfLastAppVolumeChange) < TicksToWaitAfterVolumeChange;

                return false;
            }
        }

        private bool IsGapInAppVolumeChange
        {
            get
            {
                // Example: a change at T followed by a timer tick at T+3 s finds more than 1 s of
                // quiet, so the validation volume is sent.
                if (_ticksOfLastAppVolumeChange > 0)
                    return (DateTime.UtcNow.Ticks - _ticksOfLastAppVolumeChange) > TicksToResetAfterVolumeChange;

                return false;
            }
        }
        public override async Task OnAppearing()
        {
            await base.OnAppearing();

            // Clears any pending change so device volume messages are accepted straight away.
            _ticksOfLastAppVolumeChange = -1;

            Device = _audioDeviceManager.GetDeviceById(Player.DeviceId);
            HideProgress = true;

            // An existing token is reused, so appearing twice without disappearing does not add a
            // second volume subscription.
            _token = _token ??
              _messenger.SubscribeOnMainThread<VolumeMessage>(DeviceVolumeChanged);
            Player.ProgressChanged += OnProgressChanged;
            _audioDeviceManager.Devices.CollectionChanged += OnDevicesCollectionChanged;

            var currentTrack = Player?.GetCurrentPlayingTrack();

            Player.Resume(true);

            ShowFullScreenArtwork = currentTrack?.ImageUrl?.Image640Uri != null;

            if (Player.CanPresetSpotifyPlaylist && Player.IsSpotifyConnect)
            {
                ShowAddToPreset = true;
                Logger.Debug("[PlayerViewModel] OnAppearing()  ShowAddToPreset = true");
            }
            else
            {
                ShowAddToPreset = false;
                Logger.Debug("[PlayerViewModel] OnAppearing()  ShowAddToPreset = false");
            }

            // Set through the field so showing the device's volume does not send a SetVolume
            // command back; with no device the slider shows 0.
            _volume = Device?.Volume ?? 0;
            RaisePropertyChanged(nameof(Volume));

            await UpdateLikeState();
        }

        public override async Task OnDisappearing()
        {
            await base.OnDisappearing();

            HideProgress = true;

            _audioDeviceManager.Devices.CollectionChanged -= OnDevicesCollectionChanged;
            Player.ProgressChanged -= OnProgressChanged;
            Player.Suspend(true);
            _token?.Dispose();
            _token = null;
            _timerDisposable?.Dispose();
            _timerDisposable = null;

            Dispose();
        }

        protected override void OnTrackChanged(object sender, Track track)
        {
            // Captured before the base call replaces them, so IsSameTrack can compare the incoming
            // track against what was displayed.
            var oldTrackName = TrackName;
            var oldImageUri = ImageUri;
            var oldArtistName = ArtistName;

            base.OnTrackChanged(sender, track);

            lock (_trackUpdateLock)
            {
                // A repeated notification for the same track leaves artwork and like state
                // untouched.
                if (IsSameTrack(track, oldTrackName, oldArtistName, oldImageUri))
                {
                    Logger.Debug(
                        "PlayerViewModel:OnTrackChanged - Track didn't change so not updating");
                }
                else
                {
                    Player.CheckIfProgressUpdatesRequired();
                    ShowFullScreenArtwork = track?.ImageUrl?.Image640Uri != null;

                    // Cleared at once so the previous track's state is not shown while
                    // UpdateLikeState fetches the new status in the background.
                    IsLiked = false;
                    IsDisliked = false;
                    ShowSpotifyLogo = Player.IsSpotifyConnect;

                    if (Player.CanPresetSpotifyPlaylist && Player.IsSpotifyConnect)
                    {
                        ShowAddToPreset = true;
                        Logger.Debug("[PlayerViewModel] OnTrackChanged()  ShowAddToPreset = true");
                    }
                    else
                    {
                        ShowAddToPreset = false;
                        Logger.Debug("[PlayerViewModel] OnTrackChanged()  ShowAddToPreset = false");
                    }

                    _threading.ToBackground(UpdateLikeState);
                }
            }
        }

        protected override RaldaliaAudioSource OnSourceChanged(RaldaliaAudioSource? source)
        {
            var audioSource = base.OnSourceChanged(source);

            switch (audioSource)
            {
                case RaldaliaAudioSource.Radio:
                case RaldaliaAudioSource.WiFi:
                    // The menu button appears only for Radio or WiFi sources that are not Spotify
                    // Connect and have a current track.
                    ShowMenuButton = !Player.IsSpotifyConnect && Player.GetCurrentPlayingTrack() != null;
                    break;
                default:
                    ShowMenuButton = false;
                    break;
            }
            return audioSource;
        }

        private async Task UpdateLikeState()
        {
            var trackToUpdate = Player.GetCurrentPlayingTrack();
            if (trackToUpdate != null && !string.IsNullOrEmpty(trackToUpdate.Service))
            {
                // The status is fetched for the track playing at the start; after the await it is
                // applied only if that same track is still playing, so a slow reply cannot mark a
                // newer track. Tracks without a Service are skipped and keep their cleared flags.
                var status = await _taste.GetTrackStatus(trackToUpdate).ConfigureAwait(false);
                if (IsSameTrack(Player.GetCurrentPlayingTrack(), trackToUpdate.Name, trackToUpdate.ArtistName,
                    ImageUriFromTrack(trackToUpdate)))
                {
                    // ConfigureAwait(false) can resume on another thread, so the bound properties
                    // are set through InvokeOnMainThread.
                    InvokeOnMainThread(() =>
                    {
                        IsLiked = status == TrackProfileStatus.Like;
                        IsDisliked = status == TrackProfileStatus.Dislike;
                    });
                }
            }
        }

        private void OnAddToPresetCommand()
        {
            var track = Player.GetCurrentPlayingTrack();

            // Passes the device id and the current track serialized as a Playlist, named by the
            // artist, with full type names in the JSON; this screen then closes.
            ShowViewModel<PresetsViewModel>(new
            {
                deviceId = Player.CurrentDevice.Id,
                objectJson = JsonConvert.SerializeObject(new Playlist
                {
                    Name = track.ArtistName,
                    Id= track.Id,
                    Service = "spotify"
                }, Formatting.None,
                    new JsonSerializerSettings
                    {
                        TypeNameHandling = TypeNameHandling.All
                    })
            });

            Close(this);
        }

        private void OnDevicesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Looks up the device only when none is known yet; an existing Device is kept on any
            // collection change.
            Device = Device ?? _audioDeviceManager.GetDeviceById(Player.DeviceId);
        }

        private void UpdateVolume(int volume)
        {
            if (Device != null)
            {
                // The timer is created at most once per burst of changes and fires every 3 s until
                // CheckIfVolumeChangeFinished disposes it.
                lock (_timerLock)
                {
                    if (_timerDisposable == null)
                    {
                        _timerDisposable =
                            Observable.Timer(TimeSpan.FromSeconds(3), TimeSpan.FromSeconds(3))
                                .Subscribe(t => CheckIfVolumeChangeFinished());
                    }
                }

                Device.Volume = volume;
                // Each change moves the stamp forward, extending the ignore window, and re-arms
                // the validation send.
                _ticksOfLastAppVolumeChange = DateTime.UtcNow.Ticks;
                _sentValidationVolume = false;
                _audioDeviceManager.SendCommand(new SetVolumeDeviceCommand(volume.ToString()), Device);
            }
        }

        private void CheckIfVolumeChangeFinished()
        {
            // Nothing is pending, so a tick arriving around disposal does nothing.
            if (_ticksOfLastAppVolumeChange == -1)
                return;

            // The validation send uses _volume, the last value the app set.
            if (IsGapInAppVolumeChange && !_sentValidationVolume)
            {
                _sentValidationVolume = true;
                _audioDeviceManager.SendCommand(new SetVolumeDeviceCommand(_volume.ToString()), Device);
            }

            // Example: last change at T; the tick at T+3 s sends the validation value, the tick at
            // T+6 s is past the 5 s window, so the timer stops and one second later a GetVolume
            // command goes to the device, whose later VolumeMessage is no longer ignored.
            if (!AppIsChangingVolume)
            {
                _ticksOfLastAppVolumeChange = -1;
                _timerDisposable?.Dispose();
                _timerDisposable = null;
                Task.Run(
                    async () =>
                    {
                        await Task.Delay(1000);
                        _audioDeviceManager.SendCommand(new GetVolumeDeviceCommand(), Device);
                    });
            }
        }

        /// <summary>
        /// The player call runs on the calling thread and the taste update runs in the background;
        /// liking or unliking always clears the dislike flag.
        /// </summary>
        private void OnLike()
        {
            if (IsLiked)
            {
                Player.Unlike();
                _threading.ToBackground(() => _taste.Delete(Player.GetCurrentPlayingTrack()));
            }
            else
            {
                Player.Like();
                _threading.ToBackground(() => _taste.Add(Player.GetCurrentPlayingTrack()));
            }

            IsLiked = !IsLiked;
            IsDisliked = false;
        }

        private void OnDislike()
        {
            // Taken before Dislike skips: read on the background thread, it could already be the next track.
            var track = Player.GetCurrentPlayingTrack();
            // Mirrors OnLike, but with the track captured up front; either branch clears the like
            // flag.
            if (IsDisliked)
            {
                Player.Undislike();
                _threading.ToBackground(() => _taste.Delete(track));
            }
            else
            {
                Player.Dislike();
                _threading.ToBackground(() => _taste.AddDislike(track));
            }

            IsDisliked = !IsDisliked;
            IsLiked = false;
        }

        private void OnOpenPlayerAppCommand()
        {
            // Opens the Spotify app only while the Spotify logo is shown.
            if (ShowSpotifyLogo)
                _appLauncher.OpenUri("spotify:", true);
        }

        private void DeviceVolumeChanged(VolumeMessage msg)
        {
            // Messages for any device other than this screen's are dropped.
            if (msg.Device != Device)
                return;

            if (AppIsChangingVolume)
                return;

            // Set through the field so the device's value updates the slider without being re-sent
            // as a SetVolume command.
            _volume = msg.Volume;
            RaisePropertyChanged(nameof(Volume));
        }

        private void OnProgressChanged(object sender, ProgressMessage msg)
        {
            Progress = ProgressAsString(msg.Progress);
            Duration = ProgressAsString(msg.Duration);

            // A new song reference restarts the zero-duration count.
            if (_currentProgressTrackRef != msg.SongRef)
            {
                _numberZeroDurationProgressMessagesForTrack = 0;
                _currentProgressTrackRef = msg.SongRef;
            }

            if (msg.Duration > 0)
                HideProgress = false;
            else
            {
                HideProgress = true;
                _numberZeroDurationProgressMessagesForTrack++;

                // Example: three progress messages with duration 0 for the same SongRef hide the
                // bar each time, and the third turns progress checking off.
                if (_numberZeroDurationProgressMessagesForTrack >= 3)
                    Player.DisableProgressChecking();
            }
        }

        private string ProgressAsString(int seconds)
        {
            // Example: 125 seconds gives "2:05"; minutes are not wrapped, so 3725 gives "62:05".
            return string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
        }

        /// <summary>
        /// Fetches the playable by id and copies its name, ids and raw parameters into the
        /// analytics record the player asks for.
        /// </summary>
        private async Task<AnalyticsPlayable> GetPlayContext(string playableId)
        {
            var playable =
                await _api.MakeRequest<GetUserPlayableApiRequest, Playable>(
                    req => { req.PlayableId = playableId; });

            return new AnalyticsPlayable
            {
                Name = playable.Name,
                PlayableId = playable.Id,
                UserId = playable.UserId,
                RawParameters = playable.RawParameters
            };
        }

        private class VolumeChange
        {
            public int Volume { get; set; }
            public long Ticks { get; set; }
        }
    }
}
