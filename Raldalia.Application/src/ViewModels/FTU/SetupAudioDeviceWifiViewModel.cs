/*
 * Lets the user pick a Wi-Fi network for a speaker, during initial setup or when changing an
 * existing device's network. Init chooses the mode from whether a device id is given; OnAppearing
 * then either copies the networks held by the discovery service or subscribes to scan results and
 * asks the device to scan. Scan replies arrive through the messenger, fill ConnectionPoints and
 * clear the busy flag. Selection, cancellation and a lost device are each reported to the current
 * FTU stage as a message before the view closes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Raldalia.Core.Domain.Ftu.Model;
using Raldalia.Core.Domain.Ftu.Model.Messages;
using Raldalia.Core.Domain.Strings;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.Configuration;
using Teltetec.Core.Domain.DeltaModule.Services;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Raldalia.Application.ViewModels.FTU
{
    public class SetupAudioDeviceWifiViewModel : ViewModelBase
    {
        private readonly IWifiDiscoveryService _wifiDiscovery;
        private readonly IAudioDeviceSetupWorkflow _deviceSetupWorkflow;
        private readonly IAudioDeviceManager _deviceManager;
        private readonly IFtuState _ftuState;
        private readonly IMvxMessenger _messenger;

        private MvxCommand<WifiPoint> _audioDeviceWifiSelectedCommand;
        private MvxCommand _rescanCommand;
        private AudioDevice _device;
        private string _introText;
        /// <summary>
        /// Stays InitialSetup, the enum's first value, until Init runs.
        /// </summary>
        private Mode _mode;
        /// <summary>
        /// Set only in change-existing mode, so OnDisappearing can stop scan results once the view
        /// is hidden.
        /// </summary>
        private IDisposable _wifiResultsSubscription;

        public MvxObservableCollection<WifiPoint> ConnectionPoints { get; } = new MvxObservableCollection<WifiPoint>();

        public enum Mode
        {
            InitialSetup,
            ChangeExisting
        }

        public SetupAudioDeviceWifiViewModel(IWifiDiscoveryService wifiDiscovery, IAudioDeviceSetupWorkflow deviceSetupWorkflow, IAudioDeviceManager deviceManager, IFtuState ftuState, IMvxMessenger messenger)
        {
            _wifiDiscovery = wifiDiscovery;
            _deviceSetupWorkflow = deviceSetupWorkflow;
            _deviceManager = deviceManager;
            _ftuState = ftuState;
            _messenger = messenger;
        }

        public override bool SupportsUpdatePrompt { get { return false; } }

        public MvxCommand<WifiPoint> AudioDeviceWifiSelectedCommand
        {
            get { return _audioDeviceWifiSelectedCommand ?? (_audioDeviceWifiSelectedCommand = new MvxCommand<WifiPoint>(OnAudioDeviceWifiSelected)); }
        }

        public MvxCommand RescanCommand
        {
            get { return _rescanCommand ?? (_rescanCommand = new MvxCommand(OnRescanCommand)); }
        }

        public string IntroText
        {
            get { return _introText; }
            set { SetProperty(ref _introText, value, "IntroText"); }
        }
        public Mode CurrentMode => _mode;

        public void Init(string deviceId)
        {
            if (deviceId != null)
            {
                _mode = Mode.ChangeExisting;
                // The lookup may return null; OnAppearing then treats the device as lost, and
                // IntroText stays unset.
                _device = _deviceManager.GetDeviceById(deviceId);
                if (_device != null)
                {
                    IntroText = string.Format(Translation.speaker_settings_changewifi_intro, _device.DisplayName);
                }
            }
            else
            {
                _mode = Mode.InitialSetup;
                // Initial setup requires the setup workflow to already have a selected device,
                // whose name fills the translated intro.
                IntroText = string.Format(Translation.ftu_speaker_selectwifi, _deviceSetupWorkflow.SelectedDevice.Name);
            }
        }

        public override Task OnAppearing()
        {
            if (_mode == Mode.ChangeExisting)
            {
                if (_device == null)
                {
                    Logger.Debug("Lost device during setup");
                    // The base appearance still runs first; calling base.OnClose rather than the
                    // override skips the cancelled message, so the stage receives only the
                    // lost-device message.
                    return base.OnAppearing().ContinueWith((t) =>
                    {
                        _ftuState.PassMessageToCurrentStage(new AudioDeviceWifiDeviceLostMessage());
                        base.OnClose();
                    });
                }
                // Subscribing before sending the scan means an early reply is not missed; busy
                // stays set until a non-empty result arrives.
                IsBusy = true;
                _wifiResultsSubscription = _messenger.Subscribe<WiFiScanMessage>(OnWifiScanResultsMessageReceived);
                _deviceManager.SendCommand(new ScanWiFiCommand(), _device);
            }
            else
            {
                // Initial setup shows the discovery service's list unfiltered, with no device
                // scan.
                ConnectionPoints.ReplaceWith(_wifiDiscovery.WifiPoints);
            }
            return base.OnAppearing();
        }

        public override Task OnDisappearing()
        {
            // Disposing the token stops further scan messages; it is null in initial-setup mode,
            // hence the null-conditional.
            _wifiResultsSubscription?.Dispose();
            _wifiResultsSubscription = null;
            return base.OnDisappearing();
        }

        public override bool OnBack()
        {
            // Back reports cancellation, closes the view itself and returns true.
            _ftuState.PassMessageToCurrentStage(new AudioDeviceWifiSetupCancelledMessage());
            Close(this);
            return true;
        }

        protected override void OnClose()
        {
            // Any close through this override also tells the stage the setup was cancelled.
            _ftuState.PassMessageToCurrentStage(new AudioDeviceWifiSetupCancelledMessage());
            base.OnClose();
        }

        private void OnAudioDeviceWifiSelected(WifiPoint selectedWifi)
        {
            // The chosen network goes to the stage in a message; this view does not connect to it.
            _ftuState.PassMessageToCurrentStage(new AudioDeviceWifiSelectedMessage {WifiPoint = selectedWifi});
            Close(this);
        }

        private void OnWifiScanResultsMessageReceived(WiFiScanMessage message)
        {
            // A reply that could not be parsed triggers a fresh scan and leaves the busy flag on.
            if (message.ParseFailed)
            {
                _deviceManager.SendCommand(new ScanWiFiCommand(), _device);
                return;
            }
            // An empty list is ignored, so busy stays set until a scan finds at least one network.
            if (message.WifiPoints.Count == 0)
                return;
            IsBusy = false;

            // Surrounding double quotes are stripped, e.g. "\"Home\"" becomes "Home"; with no
            // current point this is null and nothing is filtered.
            var currentWifi = _wifiDiscovery.CurrentWifiPoint?.Name.Trim('\"');
            // Networks named like the current one, ignoring case, are left out: a scan of Home and
            // Cafe with current "home" lists only Cafe.
            ConnectionPoints.ReplaceWith(
                message.WifiPoints.Where(
                    w => !w.Name.Equals(currentWifi, StringComparison.OrdinalIgnoreCase)));
        }

        private void OnRescanCommand()
        {
            // Rescan sets busy again; results return through the same messenger subscription.
            IsBusy = true;
            _deviceManager.SendCommand(new ScanWiFiCommand(), _device);
        }
    }
}
