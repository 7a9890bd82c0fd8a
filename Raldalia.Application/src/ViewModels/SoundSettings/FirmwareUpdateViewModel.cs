/*
 * Runs firmware updates for several speakers at once and tracks each one's progress. Init parses a
 * JSON list of device ids and update URIs; each known device gets a status row and its own update
 * flow, whose StatusUpdate events feed one shared handler. That handler updates the matching row,
 * recomputes whether all rows have finished and whether any failed, and once all are done it
 * detaches from every flow and opens the completion screen unless an error occurred.
 * FirmwareUpdateStatus turns each raw state into the Completed, Error, Success and InProgress
 * flags and a translated label the view binds to.
 */
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.FirmwareUpdate;
using Teltetec.Core.Domain.DeltaModule.Model.Messages.FirmwareUpdate;
using Teltetec.Core.Domain.DeltaModule.Model.SettingStates;
using Teltetec.Core.Infrastructure.Logging;
using Raldalia.Core.Domain.Strings;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Raldalia.Application.ViewModels.SoundSettings
{
    public class FirmwareUpdateViewModel : ViewModelBase
    {
        private readonly IMvxMessenger _messenger;
        private readonly IAudioDeviceManager _audioDeviceManager;

        /// <summary>
        /// Page-level error flag; the handler only ever sets it to true, so one failed device marks
        /// the whole page as failed.
        /// </summary>
        private bool _error;

        public FirmwareUpdateViewModel(IAudioDeviceManager audioDeviceManager, IMvxMessenger messenger)
        {
            Logger.Debug("FirmwareUpdateViewModel");

            _messenger = messenger;
            _audioDeviceManager = audioDeviceManager;

            ViewTitle = Translation.firmware_updates_updating_title;
        }

        /// <summary>
        /// Flows are kept so their event handlers can be detached once every update has finished.
        /// </summary>
        private List<FirmwareUpdateFlow> _updateFlows = new List<FirmwareUpdateFlow>();

        /// <summary>
        /// One row per device that was found by id; the view binds to it.
        /// </summary>
        public MvxObservableCollection<FirmwareUpdateStatus> FirmwareUpdates { get; set; } = new MvxObservableCollection<FirmwareUpdateStatus>();

        public bool Error
        {
            get { return _error; }
            set
            {
                SetProperty(ref _error, value);
            }
        }

        public void Init(string jsonUpdates)
        {
            Logger.Debug("FirmwareUpdateViewModel Init");
            var updates = JsonConvert.DeserializeObject<FirmwareUpdateEventArgs>(jsonUpdates);

            // Ids with no matching device are only logged and get no row or flow.
            foreach (var update in updates.Updates)
            {
                Update(update.DeviceId, update.UpdateUri);
            }
        }

        private void Update(string deviceId, string updateUri)
        {
            var audioDevice = _audioDeviceManager.GetDeviceById(deviceId);
            Logger.Debug($"FirmwareUpdateViewModel Update {deviceId}");

            if (audioDevice != null)
            {

                // The row is added before the flow starts so an early status event already finds
                // it.
                FirmwareUpdates.Add(
                    new FirmwareUpdateStatus(audioDevice, FirmwareUpdateState.WaitControl, ControlResult.Success));
                Logger.Debug($"FirmwareUpdateViewModel {audioDevice.DisplayName}");

                var flow = new FirmwareUpdateFlow(this, _audioDeviceManager, _messenger);
                // Subscribing before Start means events raised while starting still reach the
                // handler.
                flow.StatusUpdate += FirmwareUpdateFlow_StatusUpdate;
                flow.Start(audioDevice, new Uri(updateUri));
                _updateFlows.Add(flow);
            }
            else
            {
                Logger.Debug($"Unable to find device by id: {deviceId}");
            }
        }

        /// <summary>
        /// Static, so one lock is shared by every instance of this view model; it guards the
        /// detach, clear and navigation step.
        /// </summary>
        private static object _lock = new object();
        /// <summary>
        /// Rows are matched by display name, not id, so two devices with the same name both take
        /// the status.
        /// </summary>
        private void FirmwareUpdateFlow_StatusUpdate(object sender, FirmwareUpdateStatusEventArgs message)
        {
            Logger.Debug($"FirmwareUpdateFlow_StatusUpdate {message.DeviceName} {message.State} {message.Result}");

            bool allCompleted = true;
            bool error = false;
            foreach (var device in FirmwareUpdates)
            {
                if (device.AudioDevice.DisplayName == message.DeviceName)
                {
                    Logger.Debug($"FirmwareUpdateFlow_StatusUpdate updating state");
                    // Result is set before the state because the state setter reads Result when
                    // deciding on WaitUpgrade errors and when building the error label.
                    device.Result = message.Result;
                    device.FirmwareUpdateState = message.State;
                }

                // Checked after the update above, so the row just changed counts with its new
                // flags.
                if (!device.Completed)
                {
                    allCompleted = false;
                }

                if (device.Error)
                {
                    error = true;
                    Error = true;
                }
            }

            // The state setter only ever sets Completed and Error to true, so a finished row stays
            // finished for this check.
            if (allCompleted)
            {
                lock (_lock)
                {
                    foreach (var flow in _updateFlows)
                    {
                        flow.StatusUpdate -= FirmwareUpdateFlow_StatusUpdate;
                    }
                    _updateFlows.Clear();

                    // On error no navigation happens; the page stays and shows Error.
                    if (!error)
                    {
                        ShowViewModel<FirmwareUpdateCompleteViewModel>();
                    }
                }
            }
        }

    }

    /// <summary>
    /// One device's row in the update list; all flags and the label are derived in the
    /// FirmwareUpdateState setter.
    /// </summary>
    public class FirmwareUpdateStatus : MvxNotifyPropertyChanged
    {
        private FirmwareUpdateState _state;
        private string _displayState;
        private bool _completed;
        private bool _error;
        /// <summary>
        /// A row counts as in progress until the setter reaches a success or failure state.
        /// </summary>
        private bool _inProgress = true;
        private bool _success;
        /// <summary>
        /// Set once an Updating state has been seen and never reset.
        /// </summary>
        private bool _updated;

        public FirmwareUpdateStatus(AudioDevice device, FirmwareUpdateState state, ControlResult result)
        {
            this.AudioDevice = device;
            // Assigned through the property so the initial flags and label are computed just as
            // for later updates.
            this.FirmwareUpdateState = state;
        }

        public AudioDevice AudioDevice { get; set; }

        public ControlResult Result { get; set; }

        public FirmwareUpdateState FirmwareUpdateState
        {
            get
            {
                return _state;
            }
            set
            {
                // The raw state is stored without SetProperty, so only the derived properties
                // raise change notifications.
                _state = value;
                Logger.Debug($"firmware state: {_state}");

                // After an Updating state has been seen, a later WaitControl counts as
                // finished. For example, Updating then WaitControl is shown as Sucess.
                if (_updated && _state == FirmwareUpdateState.WaitControl)
                {
                    _state = FirmwareUpdateState.Sucess;
                }
                // Outcome flags are only ever set here, never cleared, so a row that has finished
                // stays finished even if a later state arrives.
                if (_state == FirmwareUpdateState.Sucess)
                {
                    Completed = true;
                    Success = true;
                    InProgress = false;
                }
                else if (_state == FirmwareUpdateState.DownloadFail ||
                    _state == FirmwareUpdateState.DownloadListFail ||
                    _state == FirmwareUpdateState.PackageBroken ||
                    _state == FirmwareUpdateState.UploadFail ||
                    _state == FirmwareUpdateState.VersionLow)
                {
                    Error = true;
                    Completed = true;
                    InProgress = false;
                }
                else if (_state == FirmwareUpdateState.WaitUpgrade && Result != ControlResult.Success)
                {
                    Error = true;
                    Completed = true;
                    InProgress = false;

                }

                // States not listed keep the previous label. Updating also records _updated here,
                // after the WaitControl check above, so the Updating call itself is not converted.
                switch (_state)
                {
                    case FirmwareUpdateState.DownloadFail:
                        DisplayState = Translation.firmware_update_state_downloadfail;
                        break;
                    case FirmwareUpdateState.DownloadingList:
                        DisplayState = Translation.firmware_update_state_downloadinglist;
                        break;
                    case FirmwareUpdateState.DownloadingUpdate:
                        DisplayState = Translation.firmware_update_state_DownloadingUpdate;
                        break;
                    case FirmwareUpdateState.DownloadListFail:
                        DisplayState = Translation.firmware_update_state_downloadlistfail;
                        break;
                    case FirmwareUpdateState.DownloadListSucess:
                        DisplayState = Translation.firmware_update_state_downloadlistsucess;
                        break;
                    case FirmwareUpdateState.FactoryReset:
                        DisplayState = Translation.firmware_update_state_factoryreset;
                        break;
                    case FirmwareUpdateState.PackageBroken:
                        DisplayState = Translation.firmware_update_state_packagebroken;
                        break;
                    case FirmwareUpdateState.Sucess:
                        DisplayState = Translation.firmware_update_state_Sucess;
                        break;
                    case FirmwareUpdateState.Updating:
                        DisplayState = Translation.firmware_update_state_Updating;
                        _updated = true;
                        break;
                    case FirmwareUpdateState.UpgradeRecovery:
                        DisplayState = Translation.firmware_update_state_upgraderecovery;
                        break;
                    case FirmwareUpdateState.UploadFail:
                        DisplayState = Translation.firmware_update_state_uploadfail;
                        break;
                    case FirmwareUpdateState.UploadingPackage:
                        DisplayState = Translation.firmware_update_status_uploadingpackage;
                        break;
                    case FirmwareUpdateState.Verifying:
                        DisplayState = Translation.firmware_udpate_state_verifying;
                        break;
                    case FirmwareUpdateState.VersionLow:
                        DisplayState = Translation.firmware_update_state_versionlow;
                        break;
                    case FirmwareUpdateState.WaitControl:
                        DisplayState = Translation.firmware_update_status_waitcontrol;
                        break;
                    case FirmwareUpdateState.WaitUpgrade:
                        DisplayState = Translation.firmware_update_state_waitupgrade;
                        break;
                    default:
                        break;
                }

                // Because Error sticks, every later label carries the prefix. Example:
                // DownloadFail with a non-Success result reads as the error title, a colon, the
                // download-fail text, a dash and the result name.
                if (Error)
                {
                    DisplayState = Translation.general_errordialog_title + ": " + DisplayState;
                    if (Result != ControlResult.Success)
                    {
                        DisplayState = DisplayState + " - " + Result;
                    }
                }
            }
        }

        public string DisplayState
        {
            get
            {
                return _displayState;
            }
            set
            {
                SetProperty(ref _displayState, value);
            }
        }

        public bool Completed
        {
            get
            {
                return _completed;
            }
            set
            {
                SetProperty(ref _completed, value);
            }
        }

        public bool Error
        {
            get
            {
                return _error;
            }
            set
            {
                SetProperty(ref _error, value);
            }
        }

        public bool InProgress
        {
            get
            {
                return _inProgress;
            }
            set
            {
                SetProperty(ref _inProgress, value);
            }
        }

        public bool Success
        {
            get { return _success; }
            set
            {
                SetProperty(ref _success, value);
            }
        }
    }
}
