/*
 * Moves a speaker in setup mode onto the user's Wi-Fi network, and separately runs an AirPlay
 * configuration, publishing progress through CurrentState. UpdateAudioDeviceWifi starts
 * ConnectToDevice and a one-minute FailureTimeout side by side and returns a task that the first
 * path to finish completes. ConnectToDevice joins the speaker's own access point and waits for an
 * alive message from the setup address, which starts DoConfigureNetwork. That method sends the
 * target network until a success reply arrives, rejoins the target network and waits for the
 * speaker to appear there under its name at another address. Heartbeat and firmware checks are
 * paused during the run and resumed when it ends or on Cancel.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Teltetec.Core.Domain.DeltaModule.Services;
using Teltetec.Core.Infrastructure.Logging;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using Teltetec.Core.Domain.DeltaModule.Model.Configuration;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Infrastructure.Utilities.Extensions;

namespace Teltetec.Core.Domain.DeltaModule.Model
{
    public class AudioDeviceSetupWorkflow : MvxNotifyPropertyChanged, IAudioDeviceSetupWorkflow
    {
        /// <summary>
        /// WifiAutoSwitchEnabled is never set in this class; Idle is set by DiscoverAudioDevices
        /// and the other states by the setup run.
        /// </summary>
        public enum State
        {
            Idle,
            ConnectingToDeviceWiFi,
            ConnectingToDevice,
            ChangingDeviceWiFi,
            WaitingForDevice,
            Cancelling,
            Cancelled,
            Success,
            Failure,
            DeviceNoLongerFound,
            WifiAutoSwitchEnabled
        };

        private readonly IWifiDiscoveryService _wifiDiscoveryService;
        private readonly IAudioDeviceManager _deviceManager;
        private readonly IMvxMessenger _mvxMessenger;
        private readonly IHeartbeatMonitor _heartbeatMonitor;
        private readonly IFirmwareUpdateService _firmwareCheck;

        private static readonly TimeSpan Timeout = TimeSpan.FromMinutes(1);
        /// <summary>
        /// Replaced on each UpdateAudioDeviceWifi call; background steps copy it to a local first,
        /// so they keep checking the run they belong to.
        /// </summary>
        private TaskCompletionSource<bool> _tcs;

        /// <summary>
        /// The network the phone was on before the run; SwitchBackToOriginalWifi restores it on
        /// cancel or timeout.
        /// </summary>
        private WifiPoint _originalWifiPoint;
        private WifiPoint _wifiPoint;

        private AudioDevice _device;

        /// <summary>
        /// Each flag is read and cleared under its own lock, so only the first matching message
        /// acts on it.
        /// </summary>
        private bool _waitingForDevice;
        private bool _waitingForDeviceConfigured;

        private State _currentState;
        private CancellationTokenSource _timeoutCancellation;

        private readonly List<MvxSubscriptionToken> _messageTokens = new List<MvxSubscriptionToken>();
        private readonly object _waitingForDeviceLock = new object();
        private readonly object _waitingForDevicedConfiguredLock = new object();

        public AudioDeviceSetupWorkflow(IWifiDiscoveryService wifiDiscovery, IAudioDeviceManager deviceManager, IMvxMessenger mvxMessenger, IHeartbeatMonitor heartbeatMonitor, IFirmwareUpdateService firmwareCheck)
        {
            _wifiDiscoveryService = wifiDiscovery;
            _deviceManager = deviceManager;
            _mvxMessenger = mvxMessenger;
            _heartbeatMonitor = heartbeatMonitor;
            _firmwareCheck = firmwareCheck;
        }

        public event EventHandler<bool> ConfigurationComplete;

        public WifiPoint SelectedWifi { get; set; }

        public AudioDevice SelectedDevice
        {
            get { return _device; }
        }

        public State CurrentState
        {
            get => _currentState;
            // SetProperty raises PropertyChanged only when the value differs.
            private set
            {
                Logger.Debug($"CurrentState SET {value}");
                SetProperty(ref _currentState, value);
            }
        }

        /// <summary>
        /// Stops scanning and clears the device manager's list before storing the choice, so later
        /// device-list checks only see devices found after this point.
        /// </summary>
        public void DeviceSelected(AudioDevice device)
        {
            _wifiDiscoveryService.StopDiscovery();
            _deviceManager.Clear();

            _device = device;
        }

        public void StopDiscovery()
        {
            _wifiDiscoveryService.StopDiscovery();
        }

        /// <summary>
        /// OnWifiConfigurationComplete undoes pairing mode and the paused checks, and unsubscribes
        /// itself so it runs once per call.
        /// </summary>
        public void ConfigureAirplay()
        {
            _deviceManager.EnterPairingMode();
            _heartbeatMonitor.Suspend();
            _firmwareCheck.Pause();
            _wifiDiscoveryService.ConfigurationComplete += OnWifiConfigurationComplete;

            _wifiDiscoveryService.ConfigureAirplay(_device.Name);
        }

        public void DiscoverAudioDevices()
        {
            CurrentState = State.Idle;

            _wifiDiscoveryService.Discover();
        }

        public Task<bool> UpdateAudioDeviceWifi(WifiPoint wifiPoint)
        {
            _heartbeatMonitor.Suspend();
            _firmwareCheck.Pause();

            _tcs = new TaskCompletionSource<bool>();

            _originalWifiPoint = _wifiDiscoveryService.CurrentWifiPoint;
            _wifiPoint = wifiPoint;

            CurrentState = State.ConnectingToDeviceWiFi;

            // Cancels any timeout left from an earlier run; FailureTimeout creates a new token
            // source for this one.
            _timeoutCancellation?.Cancel();

            Task.Run(ConnectToDevice).AndLogExceptions();
            Task.Run(FailureTimeout).AndLogExceptions();

            return _tcs.Task;
        }

        public void Cancel()
        {
            _heartbeatMonitor.Resume();
            _firmwareCheck.Resume();

            // A repeated cancel still resumes the monitors; only the state changes are skipped.
            if (CurrentState == State.Cancelling || CurrentState == State.Cancelled)
            {
                return;
            }

            // Only states in which the phone may be on the speaker's access point switch back and
            // cancel the task; a cancel from WaitingForDevice leaves the task pending until
            // success or timeout.
            if (CurrentState == State.ConnectingToDeviceWiFi || CurrentState == State.ConnectingToDevice || CurrentState == State.ChangingDeviceWiFi)
            {
                Logger.Debug("Currently on device-provided ad-hoc wifi - switching back to original connection");

                CurrentState = State.Cancelling;

                SwitchBackToOriginalWifi();

                _timeoutCancellation?.Cancel();

                _tcs.TrySetCanceled();
            }

            UnsubscribeMessenger();

            CurrentState = State.Cancelled;
        }

        private void OnWifiConfigurationComplete(object sender, bool e)
        {
            _wifiDiscoveryService.ConfigurationComplete -= OnWifiConfigurationComplete;

            _deviceManager.ExitPairingMode();

            ConfigurationComplete?.Invoke(this, e);

            _heartbeatMonitor.Resume();
            _firmwareCheck.Resume();
        }

        private async Task ConnectToDevice()
        {
            Logger.Debug("Checking device is still in setup mode");

            var tcs = _tcs;

            // Checks that the access point named after the speaker can still be reached; a Cancel
            // can happen during this await, which is why the captured task is checked next.
            var canConnect = await _wifiDiscoveryService.CanConnect(new WifiPoint(_device.Name));

            if (tcs.Task.IsCanceled)
            {
                return;
            }

            if (!canConnect)
            {
                Logger.Error($"Device {_device.Name} is no longer in setup mode");

                CurrentState = State.DeviceNoLongerFound;
                _tcs.TrySetResult(false);
                UnsubscribeMessenger();

                return;
            }

            Logger.Debug("Ok.");

            // These subscriptions exist before the join and refresh that lead to alive and config
            // messages; UnsubscribeMessenger disposes them when the run ends.
            _messageTokens.Add(_mvxMessenger.Subscribe<AudioDeviceAliveMessage>(OnAudioDeviceAliveMessage));
            _messageTokens.Add(_mvxMessenger.Subscribe<NetworkConfigMessage>(OnNetworkConfigMessageReceived));

            _deviceManager.EnterPairingMode();

            _wifiDiscoveryService.ForgetNetwork(new WifiPoint(_device.Name));
            _wifiDiscoveryService.ConnectToAudioDevice(_device.Name);

            _deviceManager.ReInitialiseReceivers();

            Logger.Debug("Searching for device...");

            CurrentState = State.ConnectingToDevice;

            // Arms OnAudioDeviceAliveMessage to start network configuration.
            _waitingForDevice = true;

            _deviceManager.Refresh();
        }

        private async Task DoConfigureNetwork(AudioDevice device)
        {
            var tcs = _tcs;

            CurrentState = State.ChangingDeviceWiFi;

            _waitingForDeviceConfigured = true;

            int retryCount = 0;

            // Sends the configure command every 500 ms until OnNetworkConfigMessageReceived clears
            // the flag, the run is cancelled, or 10 sends (about 5 seconds) have gone by; after 10
            // sends it goes on without confirmation.
            while (_waitingForDeviceConfigured && retryCount < 10 && !tcs.Task.IsCanceled)
            {
                _deviceManager.SendCommand(new ConfigureNetworkCommand(_wifiPoint, WifiConfigurationMethod.OPEN_AP), device);

                Logger.Debug("Allowing 500ms delay for commands to be sent");

                await Task.Delay(500);

                retryCount++;
            }

            if (tcs.Task.IsCanceled)
            {
                // ConnectToDevice entered pairing mode and Cancel does not leave it.
                _deviceManager.ExitPairingMode();
                return;
            }

            Logger.Debug($"Changing device network, waiting for device '{_device.Name}' to appear on target network...");

            CurrentState = State.WaitingForDevice;

            _deviceManager.EnterPairingMode();

            _wifiDiscoveryService.ForgetNetwork(new WifiPoint(_device.Name));

            _wifiDiscoveryService.ConnectToWifi(_wifiPoint);

            _deviceManager.ExitPairingMode();

            // The speaker may already be listed on the target network; if not, the list is
            // refreshed and additions are watched.
            if (!CheckForTargetDevice(_deviceManager.Devices.ToArray()))
            {
                _deviceManager.Refresh();
                _deviceManager.Devices.CollectionChanged += Devices_CollectionChanged;
            }

            _heartbeatMonitor.Resume();
            _firmwareCheck.Resume();
        }

        private void OnAudioDeviceAliveMessage(AudioDeviceAliveMessage message)
        {
            if ((_tcs == null) || _tcs.Task.IsCompleted || _tcs.Task.IsCanceled)
            {
                Logger.Debug("DeviceSetup: task has been cancelled");

                return;
            }

            lock (_waitingForDeviceLock)
            {
                // Only a speaker answering at the setup address counts, and clearing the flag
                // under the lock means DoConfigureNetwork starts once; _device is replaced by the
                // live device from the message.
                if (_waitingForDevice && message.Device.Ip == (System.Environment.GetEnvironmentVariable("RALDALIA_SETUP_ADDRESS") ?? "192.168.6.1"))
                {
                    _waitingForDevice = false;
                    _device = message.Device;

                    Task.Run(() => DoConfigureNetwork(message.Device));
                }
            }
        }

        private void Devices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                CheckForTargetDevice(e.NewItems.Cast<AudioDeviceBase>().ToArray());
            }
        }

        private bool CheckForTargetDevice(AudioDeviceBase[] devices)
        {
            foreach (var d in devices)
            {
                var dev = d as AudioDevice;

                // Matched by trimmed name because the speaker's address changes when it moves
                // networks; a match still at the setup address has not moved yet.
                if (dev?.Name.Trim() == _device.Name.Trim())
                {
                    if (dev?.Ip != (System.Environment.GetEnvironmentVariable("RALDALIA_SETUP_ADDRESS") ?? "192.168.6.1"))
                    {
                        Logger.Debug($"Device '{dev.Name}' found at IP {dev.Ip} - setup successful!");

                        CurrentState = State.Success;
                        _tcs.TrySetResult(true);
                        UnsubscribeMessenger();

                        _deviceManager.Devices.CollectionChanged -= Devices_CollectionChanged;

                        return true;
                    }
                }
            }

            return false;
        }

        private void OnNetworkConfigMessageReceived(NetworkConfigMessage message)
        {
            Logger.Debug("OnNetworkConfigMessageReceived");

            if ((_tcs == null) || _tcs.Task.IsCompleted || _tcs.Task.IsCanceled)
            {
                return;
            }

            lock (_waitingForDevicedConfiguredLock)
            {
                // Only a successful reply from the speaker still at the setup address stops the
                // resend loop.
                if (_waitingForDeviceConfigured && message.Succeeded && (message.Device.Ip == (System.Environment.GetEnvironmentVariable("RALDALIA_SETUP_ADDRESS") ?? "192.168.6.1")))
                {
                    _waitingForDeviceConfigured = false;
                }
            }
        }

        private async Task FailureTimeout()
        {
            Logger.Debug($"Waiting for {Timeout} on FailureTimeout");

            _timeoutCancellation = new CancellationTokenSource();

            // A cancelled token makes Task.Delay throw TaskCanceledException, which ends this
            // method and is logged by the AndLogExceptions wrapper.
            await Task.Delay(Timeout, _timeoutCancellation.Token);

            // Returns if the run has already succeeded, failed or been cancelled.
            if (_timeoutCancellation.IsCancellationRequested || _tcs.Task.IsCompleted || _tcs.Task.IsCanceled)
            {
                return;
            }

            Logger.Warning("Device detection timeout reached, setup failed");

            CurrentState = State.Failure;
            SwitchBackToOriginalWifi();
            _tcs.TrySetResult(false);
            UnsubscribeMessenger();

            _deviceManager.Devices.CollectionChanged -= Devices_CollectionChanged;
        }

        private void SwitchBackToOriginalWifi()
        {
            _wifiDiscoveryService.ForgetNetwork(new WifiPoint(_device.Name));

            // Nothing is restored if there was no earlier network or it was itself a device access
            // point; the speaker's network is forgotten either way.
            if (_originalWifiPoint == null || _originalWifiPoint.IsDeviceAccessPoint)
            {
                return;
            }

            if (_wifiDiscoveryService.CurrentWifiPoint?.Name != _originalWifiPoint.Name)
            {
                _wifiDiscoveryService.ConnectToWifi(_originalWifiPoint);
            }
        }

        /// <summary>
        /// Disposing a token ends its subscription, and clearing the list lets a later run
        /// subscribe again.
        /// </summary>
        private void UnsubscribeMessenger()
        {
            foreach (var token in _messageTokens)
            {
                token?.Dispose();
            }

            _messageTokens.Clear();
        }
    }
}
