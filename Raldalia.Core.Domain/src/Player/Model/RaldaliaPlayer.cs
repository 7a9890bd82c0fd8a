/*
 * Extends the radio player with progress polling tied to whether the player view is visible, and
 * with a short search for a device already playing. Resume and Suspend take a fromPlayer flag, and
 * only calls with it set change the visibility state. While visible, Resume forwards
 * ProgressMessage notifications on the main thread to ProgressChanged and starts a one-second
 * timer that asks the current device for progress. Suspend always removes both. When no device is
 * set, Resume listens for two seconds for play data from every known device and adopts the first
 * one reporting the "spotify" provider. Artwork follows track changes and raises PropertyChanged.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Domain.DeltaModule.Model.Radio;
using Teltetec.Core.Infrastructure.Caching;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Logging;
using MvvmCross.Plugins.Messenger;
using System.ComponentModel;
using System.Reactive.Linq;

namespace Raldalia.Core.Domain.Player.Model
{
    public class RaldaliaPlayer : RadioPlayer, IRaldaliaPlayer
    {
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// A non-null token means the forwarding subscription is active, so Resume subscribes at
        /// most once and Suspend knows what to remove.
        /// </summary>
        private MvxSubscriptionToken _progressMessagetoken;
        /// <summary>
        /// Non-null while the one-second polling timer runs; the null check keeps a second timer
        /// from starting.
        /// </summary>
        private IDisposable _progressObservable;
        private readonly IAudioDeviceManager _audioDeviceManager;

        public event EventHandler<ProgressMessage> ProgressChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Calls with fromPlayer false leave this as it was. A plain Resume after a plain Suspend
        /// therefore restarts polling if the view was last shown.
        /// </summary>
        private bool _isPlayerVisible;
        private string _artwork;

        public RaldaliaPlayer(
            IAudioDeviceManager audioDeviceManager,
            IMvxMessenger messenger,
            ICacheManager cache)
            : base(audioDeviceManager, messenger, cache)
        {
            _messenger = messenger;
            _audioDeviceManager = audioDeviceManager;
        }

        public AudioDevice Device { get; set; }

        public string Artwork
        {
            get => _artwork;
            set
            {
                SetProperty(ref _artwork, value);
            }
        }

        public void Resume(bool fromPlayer)
        {
            if (fromPlayer)
            {
                // Using the view, so we need to thus provide progress updates
                _isPlayerVisible = true;
            }

            Logger.Debug("Resuming player");

            if (Device != null)
            {                
                Logger.Debug($"Device is {Device.DisplayName}, Requesting play data and play state");

                // Asks the chosen device for play data, play state and volume, and has missing
                // settings requested.
                _audioDeviceManager.SendCommand(new GetPlayDataCommand(), Device);
                _audioDeviceManager.SendCommand(new GetPlayStateDeviceCommand(), Device);
                _audioDeviceManager.SendCommand(new GetVolumeDeviceCommand(), Device);

                _audioDeviceManager.RequestMissingDeviceSettings(Device);
            }
            else
            {
                Logger.Debug("Checking all known devices for launcher service playback");
                CheckForLauncherPlayback();
            }

            if (_isPlayerVisible)
            {
                // Guards against stacking subscriptions when Resume is called repeatedly without a
                // Suspend between.
                if (_progressMessagetoken == null)
                {
                    Logger.Debug("Subscribing to progress events");
                    _progressMessagetoken = _messenger.SubscribeOnMainThread<ProgressMessage>(msg => { ProgressChanged?.Invoke(this, msg); });
                }

                CheckIfProgressUpdatesRequired();
            }
        }

        public void Suspend(bool fromPlayer)
        {
            if (fromPlayer)
            {
                // Not using the player anymore, so stop progress updates
                _isPlayerVisible = false;
            }

            Logger.Debug("Suspending player");

            // Runs even when fromPlayer is false, so progress stops although the visibility flag
            // may stay true; the next Resume restores it.
            if (_progressMessagetoken != null)
            {
                _messenger.Unsubscribe<ProgressMessage>(_progressMessagetoken);
                _progressMessagetoken = null;
            }

            DisableProgressChecking();
        }

        public void CheckIfProgressUpdatesRequired()
        {
            // Both conditions are needed: an existing timer is reused, and nothing polls while the
            // view is hidden. Device is read at each tick, so commands go to whichever device is
            // current then.
            if (_progressObservable == null && _isPlayerVisible)
            {
                _progressObservable =
                    Observable.Interval(TimeSpan.FromSeconds(1))
                        .Subscribe(x =>
                            _audioDeviceManager.SendCommand(new GetProgressDeviceCommand(), Device));
            }
        }

        public void DisableProgressChecking()
        {
            // Nulling after disposal lets a later CheckIfProgressUpdatesRequired start a new
            // timer; calling this when already stopped does nothing.
            _progressObservable?.Dispose();
            _progressObservable = null;
        }

        protected override void OnTrackChanged(Track track)
        {
            base.OnTrackChanged(track);
            // A null track or missing image sets Artwork to null.
            Artwork = track?.ImageUrl?.Biggest?.ToString();
        }

        /// <summary>
        /// Returns false and raises nothing when the value is unchanged; CallerMemberName fills in
        /// "Artwork" when called from that setter.
        /// </summary>
        private bool SetProperty<T>(ref T storage, T value, [CallerMemberName] String propertyName = null)
        {
            if (Equals(storage, value))
            {
                return false;
            }

            storage = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }

        /// <summary>
        /// Holds the temporary play-data listener; it is cleared either by the two-second timeout
        /// or by the first matching reply.
        /// </summary>
        IDisposable _launcherResumeSubscription;

        private void CheckForLauncherPlayback()
        {
            // Subscribes before sending the requests below, so replies that arrive quickly are not
            // missed.
            _launcherResumeSubscription = _messenger.Subscribe<PlayDataMessage>(OnLauncherPlayDataMessage);
            Task.Run(async () =>
            {
                // After 2000 ms the listener is dropped whether or not a device was found; later
                // replies are ignored.
                await Task.Delay(2000);

                _launcherResumeSubscription?.Dispose();
                _launcherResumeSubscription = null;
            });

            // Each reply to these requests arrives as a PlayDataMessage handled by
            // OnLauncherPlayDataMessage.
            foreach (var device in _audioDeviceManager.GetDevicesExcept(null))
            {
                _audioDeviceManager.SendCommand(new GetPlayDataCommand(), device);
            }
        }

        private void OnLauncherPlayDataMessage(PlayDataMessage msg)
        {
            // The provider test is an exact, case-sensitive match. The Device null check keeps an
            // already chosen device from being replaced.
            if (msg.Provider == "spotify" && Device == null)
            {
                Logger.Debug($"Found device '{msg.Device.DisplayName}' playing content from {msg.Provider}");

                // Unsubscribing on the first match stops replies from other devices from switching
                // the device again.
                _launcherResumeSubscription?.Dispose();
                _launcherResumeSubscription = null;

                SetCurrentDevice(msg.Device, true);
            }
        }
    }
}
