/*
 * Runs a firmware update on one device. Start subscribes to update responses, sends the download
 * command and launches a background loop. Every 5 seconds that loop sends a status request until
 * the flow is marked complete or 10 minutes pass. Each new response can trigger the next step: the
 * install command after a successful WaitUpgrade, or a cancel on failure states. Every new
 * response is also reported through StatusUpdate. The _completed flag is shared by the loop and
 * the handlers: Success or Error sets it, which ends the polling and drops the subscription.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;
using Teltetec.Core.Domain.DeltaModule.Model.Messages.FirmwareUpdate;
using Teltetec.Core.Domain.DeltaModule.Model.SettingStates;
using MvvmCross.Plugins.Messenger;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Utilities.Extensions;

namespace Teltetec.Core.Domain.DeltaModule.Model.FirmwareUpdate
{
    /// <summary>
    /// Carries a list of firmware check responses to event handlers.
    /// </summary>
    public class FirmwareUpdateEventArgs : EventArgs
    {
        public FirmwareUpdateEventArgs(List<FirmwareCheckResponse> updates)
        {
            Updates = updates;
        }

        public List<FirmwareCheckResponse> Updates { get; private set; }
    }

    public class FirmwareUpdateStatusEventArgs : EventArgs
    {
        /// <summary>
        /// The initial status: WaitControl and not completed, with Result left at its default.
        /// </summary>
        public FirmwareUpdateStatusEventArgs(string deviceName)
        {
            DeviceName = deviceName;
            State = FirmwareUpdateState.WaitControl;
            Completed = false;
        }

        public FirmwareUpdateStatusEventArgs(string deviceName, FirmwareUpdateState state, ControlResult result, bool completed)
        {
            DeviceName = deviceName;
            State = state;
            Result = result;
            Completed = completed;
        }

        public string DeviceName { get; set; }

        public FirmwareUpdateState State { get; set; }

        public ControlResult Result { get; set; }

        public bool Completed { get; set; }
    }

    public class FirmwareUpdateFlow : IFirmwareUpdateFlow
    {
        /// <summary>
        /// Passed as the sender of every firmware message this flow creates.
        /// </summary>
        private object _sender;
        private IAudioDeviceManager _deviceManager;
        private IMvxMessenger _messenger;
        private MvxSubscriptionToken _messageToken;
        /// <summary>
        /// Guards _statusPollingStarted so two loops cannot start polling together.
        /// </summary>
        private object _statusPollingLock = new object();
        private bool _completed;

        private bool _statusPollingStarted;

        private int _pollingDelay = 5000;

        private int _timeoutMin = 10;

        /// <summary>
        /// Last state and result seen; used to drop repeated identical responses produced by
        /// polling.
        /// </summary>
        private FirmwareUpdateState _lastState;
        private ControlResult _lastResult;

        private AudioDevice _device;

        public FirmwareUpdateFlow(object sender, IAudioDeviceManager deviceManager, IMvxMessenger messenger)
        {
            _sender = sender;
            _deviceManager = deviceManager;
            _messenger = messenger;
        }

        public event EventHandler<FirmwareUpdateStatusEventArgs> StatusUpdate;

        public void Start(AudioDevice device, Uri firmwareUri)
        {
            _device = device;
            // Subscribing before the download command is sent means a response that arrives at
            // once still reaches the handler.
            _messageToken = _messenger.SubscribeOnMainThread<FirmwareUpdateResponseMessage>(OnFirmwareUpdateResponse);
            
            var firmwareDownloadMessage = new FirmwareDownloadPackageMessage(_sender, device, firmwareUri);
            var updateCommand = new FirmwareUpdateCommand(firmwareDownloadMessage, AudioDeviceCommandType.Set);
            _deviceManager.SendCommand(updateCommand, device);

            Task.Run(StatusPollingLoop).IgnoreResult();
        }

        private async Task StatusPollingLoop()
        {
            DateTime timeout;

            // A second loop that starts while one is running returns at once. The deadline is
            // fixed once, at the start.
            lock (_statusPollingLock)
            {
                if (_statusPollingStarted)
                {
                    Logger.Warning("Firmware Update polling already started");
                    return;
                }

                Logger.Debug("Firmware Update polling started");

                _statusPollingStarted = true;
                
                timeout = DateTime.Now.AddMinutes(_timeoutMin);
            }

            try
            {
                // _completed is checked only between polls, so after Success or Error at most one
                // more status request goes out.
                while (!_completed && DateTime.Now < timeout)
                {
                    var firmwareStatusMessage = new FirmwareUpdateStatusMessage(_sender, _device);
                    var updateCommand = new FirmwareUpdateCommand(firmwareStatusMessage, AudioDeviceCommandType.Get);
                    _deviceManager.SendCommand(updateCommand, _device);

                    await Task.Delay(_pollingDelay);
                }

                // Only a timeout reaches here without completion. It reports Timeout with the last
                // known state, then cancels the update through Error.
                if (DateTime.Now > timeout)
                {
                    StatusUpdate?.Invoke(this, new FirmwareUpdateStatusEventArgs(_device.DisplayName, _lastState, ControlResult.Timeout, true));
                    Error(_device);
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception during status polling: {ex}");
            }
            finally
            {
                // Cleared however the loop ends, so a later Start can poll again.
                _statusPollingStarted = false;
            }
        }

        private void Update(AudioDevice device)
        {
            // Sends the command that tells the speaker to install the downloaded package.
            var firmwareUpdateMessage = new FirmwareUpdateSpeakerMessage(_sender, device);
            var updateCommand = new FirmwareUpdateCommand(firmwareUpdateMessage, AudioDeviceCommandType.Set);
            _deviceManager.SendCommand(updateCommand, device);
        }

        private void Unsubscribe()
        {
            _messenger.Unsubscribe<FirmwareUpdateResponseMessage>(_messageToken);
        }

        private void OnFirmwareUpdateResponse(FirmwareUpdateResponseMessage message)
        {
            Logger.Debug($"Firmware Update mesage received, state: {message.State}, message: {message.ControlResult}");

            // Responses for other devices on the shared messenger are ignored.
            if (message.Device.Id != _device.Id)
            {
                return;
            }

            // Polling tends to return the same status again and again; skipping repeats keeps
            // Update, Error and the event from firing more than once per change.
            if (message.State == _lastState && message.ControlResult == _lastResult)
            {
                return;
            }

            _lastState = message.State;
            _lastResult = message.ControlResult;

            switch (message.State)
            {
                case FirmwareUpdateState.WaitUpgrade:
                    switch (message.ControlResult)
                    {
                        // IllegalRequest is ignored and the flow waits for the next status.
                        case ControlResult.IllegalRequest:
                            break;
                        case ControlResult.Success:
                            Update(message.Device);
                            break;
                        default:
                            Error(message.Device);
                            break;
                    }
                    break;
                case FirmwareUpdateState.Sucess:
                    _completed = true;
                    // Success ends the polling through _completed and stops handling further
                    // responses.
                    Unsubscribe();
                    break;
                case FirmwareUpdateState.UploadFail:
                case FirmwareUpdateState.DownloadFail:
                case FirmwareUpdateState.PackageBroken:
                case FirmwareUpdateState.VersionLow:
                case FirmwareUpdateState.DownloadListFail:
                    Error(message.Device);
                    break;
                default:
                    Logger.Debug($"Update state {message.State}");
                    break;
            }

            // Raised after the switch so that Completed reflects any Success or Error handled
            // above.
            StatusUpdate?.Invoke(this, new FirmwareUpdateStatusEventArgs(message.Device.DisplayName, message.State, message.ControlResult, _completed));
        }

        private void Error(AudioDevice device)
        {
            // The flag is set first so the polling loop stops; then the subscription is dropped
            // and a cancel is sent to the device.
            _completed = true;
            Unsubscribe();
            var firmwareCancelUpdateMessage = new FirmwareCancelUpdateMessage(_sender, device);
            var updateCommand = new FirmwareUpdateCommand(firmwareCancelUpdateMessage, AudioDeviceCommandType.Set);
            _deviceManager.SendCommand(updateCommand, device);
        }
    }
}
