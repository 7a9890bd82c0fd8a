/*
 * Base view model for a screen where the user picks speakers and groups them into one soundspace.
 * On appearing it fills ConnectedSpeakers from the device manager's audio devices and listens for
 * changes in that collection. New devices are held back while a drag is in progress and inserted
 * once the drag ends. CreateGroup asks the user for a unique name, picks a master device and
 * passes master, members, name and a cancellation token to a caller-supplied action before closing
 * the screen. Derived classes supply selection, add, remove and create behaviour through the
 * abstract hooks.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using Raldalia.Core.Domain.SoundspaceSelection;
using MvvmCross.Core.ViewModels;
using Raldalia.Core.Domain.Strings;

namespace Raldalia.Application.ViewModels.SoundSettings
{
    public abstract class GroupSpeakersViewModelBase : ViewModelBase
    {
        private bool _canCreate;
        private bool _canRemoveSpeaker;
        private bool _showRemoveTarget;
        private bool _isDraggingSelectedDevice = false;
        /// <summary>
        /// Set whenever the device collection changes and cleared by CheckAddNewDevices, so changes
        /// that arrive during a drag are applied after the drag completes.
        /// </summary>
        private bool _pendingDeviceAdds;
        private MvxCommand _showCanRemoveSpeakerCommand;
        private MvxCommand _hideCanRemoveSpeakerCommand;
        private MvxCommand<SoundspaceDeviceState> _addDeviceToGroupCommand;
        private MvxCommand<SoundspaceChannelType> _showChannelAsSelectableCommand;
        private MvxCommand _showChannelsAsAvailableCommand;
        private MvxCommand<string> _candidateDragStartedCommand;
        private MvxCommand<string> _candidateDragCompleteCommand;
        private MvxCommand<string> _selectedDeviceDragStartedCommand;
        private MvxCommand<string> _selectedDeviceDragCompletedCommand;
        private MvxCommand<string> _removeCommand;
        private MvxAsyncCommand _createCommand;
        /// <summary>
        /// Created for each group creation; OnBack and OnClose cancel it to stop a pending create
        /// action.
        /// </summary>
        private CancellationTokenSource _cts;

        /// <summary>
        /// Public hook for derived classes to decide CanCreate; nothing in this base class calls
        /// it.
        /// </summary>
        public abstract void CheckCanCreate(bool hasBeenSelected, bool isAboutToComplete);

        protected abstract void OnAddDeviceToGroup(SoundspaceDeviceState deviceState);
        protected abstract void OnShowAsAvailable();
        protected abstract void OnShowAsSelectable(SoundspaceChannelType channelType);
        protected abstract void OnDeviceCollectionChanged();
        protected abstract Task OnCreate();
        protected abstract void OnRemove(string deviceId);

        /// <summary>
        /// Each command is created on first access and cached in its backing field, so bindings
        /// always get the same instance.
        /// </summary>
        public MvxCommand<SoundspaceDeviceState> AddDeviceToGroupCommand =>
            _addDeviceToGroupCommand ?? (_addDeviceToGroupCommand = new MvxCommand<SoundspaceDeviceState>(OnAddDeviceToGroup));

        public MvxCommand<string> CandidateDragStartedCommand =>
            _candidateDragStartedCommand ?? (_candidateDragStartedCommand = new MvxCommand<string>(OnCandidateDragStarted));
        public MvxCommand<string> CandidateDragCompleteCommand =>
            _candidateDragCompleteCommand ?? (_candidateDragCompleteCommand = new MvxCommand<string>(OnCandidateDragComplete));

        public MvxCommand<string> SelectedDeviceDragStartedCommand =>
            _selectedDeviceDragStartedCommand ?? (_selectedDeviceDragStartedCommand = new MvxCommand<string>(OnSelectedDeviceDragStarted));
        public MvxCommand<string> SelectedDeviceDragCompleteCommand =>
            _selectedDeviceDragCompletedCommand ?? (_selectedDeviceDragCompletedCommand = new MvxCommand<string>(OnSelectedDeviceDragComplete));

        /// <summary>
        /// Removal is run on the main thread because the derived OnRemove can change bound
        /// collections.
        /// </summary>
        public MvxCommand<string> RemoveCommand => _removeCommand ?? (_removeCommand = new MvxCommand<string>(id => InvokeOnMainThread(() => OnRemove(id))));
        public MvxAsyncCommand CreateCommand => _createCommand ?? (_createCommand = new MvxAsyncCommand(OnCreate));

        /// <summary>
        /// Dispatched to the main thread like RemoveCommand; the available-channels command below
        /// calls its hook directly.
        /// </summary>
        public MvxCommand<SoundspaceChannelType> ShowChannelAsSelectableCommand => _showChannelAsSelectableCommand ?? (
            _showChannelAsSelectableCommand = new MvxCommand<SoundspaceChannelType>((ct) => InvokeOnMainThread(() => { OnShowAsSelectable(ct); })));

        public MvxCommand ShowChannelsAsAvailableCommand => _showChannelsAsAvailableCommand ?? (
            _showChannelsAsAvailableCommand = new MvxCommand(OnShowAsAvailable));

        public MvxObservableCollection<CandidateDevice> ConnectedSpeakers { get; } = new MvxObservableCollection<CandidateDevice>();

        /// <summary>
        /// Snapshot copy of ConnectedSpeakers taken on first appearance; CheckAddNewDevices appends
        /// newly discovered devices to it as well.
        /// </summary>
        protected List<CandidateDevice> InitialDeviceList { get; private set; }

        /// <summary>
        /// Set by both drag-start handlers and never cleared, so after a drag it still holds the
        /// last dragged device id.
        /// </summary>
        protected string CurrentlyDraggingDeviceId { get; private set; }

        protected bool IsDraggingCandidate { get; private set; }

        protected IAudioDeviceManager AudioDeviceManager { get; private set; }

        public MvxCommand ShowCanRemoveSpeakerCommand =>
            _showCanRemoveSpeakerCommand ?? (_showCanRemoveSpeakerCommand = new MvxCommand(OnShowCanRemoveSpeaker));
        public MvxCommand HideCanRemoveSpeakerCommand =>
            _hideCanRemoveSpeakerCommand ?? (_hideCanRemoveSpeakerCommand = new MvxCommand(OnHideCanRemoveSpeaker));

        public bool CanCreate
        {
            get { return _canCreate; }
            set { SetProperty(ref _canCreate, value); }
        }
        public bool CanRemoveSpeaker
        {
            get { return _canRemoveSpeaker; }
            set { SetProperty(ref _canRemoveSpeaker, value); }
        }


        public bool ShowRemoveTarget
        {
            get { return _showRemoveTarget; }
            set { SetProperty(ref _showRemoveTarget, value); }
        }

        public GroupSpeakersViewModelBase(IAudioDeviceManager audioDeviceManager)
        {
            AudioDeviceManager = audioDeviceManager;
        }

        public void Init()
        {
            ViewTitle = Translation.groupspeakers_title;
        }

        public override async Task OnAppearing()
        {
            await base.OnAppearing();
            AudioDeviceManager.Devices.CollectionChanged += OnDeviceCollectionChanged;
            // Populates only when the list is empty, so returning to the screen does not add every
            // device a second time.
            if (ConnectedSpeakers.Count == 0)
            {
                InvokeOnMainThread(() =>
                {
                    // Only AudioDevice instances become candidates; other device types in the
                    // collection are skipped.
                    ConnectedSpeakers.AddRange(AudioDeviceManager.Devices.Where(x => x is AudioDevice).Cast<AudioDevice>().Select(x => new CandidateDevice(x)));
                    InitialDeviceList = ConnectedSpeakers.ToList();
                });
            }
        }

        public override async Task OnDisappearing()
        {
            // Unsubscribes so a hidden screen does not react to device changes.
            AudioDeviceManager.Devices.CollectionChanged -= OnDeviceCollectionChanged;
            await base.OnDisappearing();
        }

        public override bool OnBack()
        {
            _cts?.Cancel();
            return base.OnBack();
        }

        /// <summary>
        /// Dragging is allowed only when neither a candidate nor a selected device is already being
        /// dragged.
        /// </summary>
        public bool CanDrag => !IsDraggingCandidate && !_isDraggingSelectedDevice;

        protected virtual void OnCandidateDragStarted(string deviceId)
        {
            CurrentlyDraggingDeviceId = deviceId;
            IsDraggingCandidate = true;
            // Starting a candidate drag resets the channel display through the derived hook.
            OnShowAsAvailable();
        }

        protected virtual void OnCandidateDragComplete(string deviceId)
        {
            IsDraggingCandidate = false;
            // Flushes device additions that were deferred while the drag was in progress.
            CheckAddNewDevices();
        }

        protected virtual void OnSelectedDeviceDragStarted(string deviceId)
        {
            _isDraggingSelectedDevice = true;
            CurrentlyDraggingDeviceId = deviceId;
            // Shows the drop target that removing a selected device relies on.
            ShowRemoveTarget = true;
        }

        protected virtual void OnSelectedDeviceDragComplete(string deviceId)
        {
            ShowRemoveTarget = false;
            _isDraggingSelectedDevice = false;
            // Applies any device additions that were deferred during this drag.
            CheckAddNewDevices();
        }

        protected override void OnClose()
        {
            _cts?.Cancel();
            base.OnClose();
        }

        /// <summary>
        /// Polls every 500 ms until a device whose Name equals the given name appears, then returns
        /// true; it never returns false and keeps polling until a match is found.
        /// </summary>
        protected async Task<bool> WaitForSoundspace(string soundspaceName)
        {
            AudioDeviceBase slave = null;
            while (slave == null)
            {
                await Task.Delay(500);
                slave = AudioDeviceManager.Devices.Where(d => d.Name == soundspaceName).FirstOrDefault();
            }

            Logger.Debug($"Soundspace with name {soundspaceName} created");
            return true;
        }

        /// <summary>
        /// Places the new device just before the first selected entry, or at the end if none is
        /// selected. For example, with [A, B(selected), C] it lands at index 1, giving [A, new, B,
        /// C].
        /// </summary>
        protected void InsertCandidateDevice(CandidateDevice candidateDevice)
        {
            int addIndex = ConnectedSpeakers.Count;
            var selected = ConnectedSpeakers.FirstOrDefault(d => d.IsSelected);
            if (selected != null)
            {
                addIndex = ConnectedSpeakers.IndexOf(selected);
            }
            if (addIndex < ConnectedSpeakers.Count)
            {
                ConnectedSpeakers.Insert(addIndex, candidateDevice);
            }
            else
            {
                ConnectedSpeakers.Add(candidateDevice);
            }
        }

        /// <summary>
        /// Returns straight away if an operation is already running; IsBusy is set only after the
        /// name has been chosen.
        /// </summary>
        protected async Task CreateGroup(IEnumerable<SoundspaceDeviceState> devices, Func<AudioDevice, List<AudioDevice>, string, CancellationToken, Task> createAction)
        {
            if (IsBusy)
            {
                return;
            }

            // Finds the first default name not already used as a device DisplayName, compared
            // case-insensitively. If the names for 1 and 2 are taken, i ends at 3.
            int i = 1;
            string name = string.Format(Translation.groupspeakers_defaultname, i);
            while (AudioDeviceManager.Devices.Any(x => string.Equals(x.DisplayName, name, StringComparison.OrdinalIgnoreCase)))
            {
                i++;
                name = string.Format(Translation.groupspeakers_defaultname, i);
            }

            try
            {
                // Offers the generated name as the default input; cancelling the dialog leaves the
                // method without changing IsBusy.
                name = await Dialog.GetInput(Translation.groupspeakers_choosename_title, Translation.groupspeakers_choosename_body,
                    Translation.general_ok, Translation.general_cancel, name).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(name))
            {
                Logger.Warning("Cannot use blank name for group");
                return;
            }
            // Every early return below resets IsBusy before leaving.
            IsBusy = true;

            //Get the native devices from the DeltaModule
            var nativeDevices = AudioDeviceManager.Devices.Where(x => x is AudioDevice).Cast<AudioDevice>();

            //The master will be the previous device that we are connected to, unless that device is not part of the group. In that case, the master is
            //going to be the first of the list
            (SoundspaceDeviceState, bool) masterGroup = SelectMasterDevice(devices);
            // A null master only happens when the devices sequence is empty.
            if (masterGroup.Item1 == null)
            {
                Logger.Error($"GroupSpeakersViewModel.OnCreate called but no devices in group");
                IsBusy = false;
                return;
            }

            string masterId = masterGroup.Item1.DeviceId;
            // Members are all states other than the master, minus any that have no DeviceId.
            var devicesExceptMain = devices.Except(new[] { masterGroup.Item1 }).Where(d => d.DeviceId != null).ToArray();
            var masterDevice = nativeDevices.FirstOrDefault(d => d.Id == masterId);

            // The master may have disconnected since it was chosen; the user is told which speaker
            // was lost and nothing is created.
            if (masterDevice == null)
            {
                Dialog.Show(Translation.groupspeakers_speakerlost_title, string.Format(Translation.groupspeakers_speakerlost_body,
                    devices.First(d => d.DeviceId == masterId).DeviceDisplayName), Translation.general_ok);
                IsBusy = false;
                return;
            }

            // Any member missing from the native devices aborts the whole creation, so a group is
            // never made with part of its members.
            var devicesToConnect = new List<AudioDevice>();
            foreach (var device in devicesExceptMain)
            {
                var audioDevice = nativeDevices.FirstOrDefault(d => d.Id == device.DeviceId);
                if (audioDevice == null)
                {
                    Dialog.Show(Translation.groupspeakers_speakerlost_title, string.Format(Translation.groupspeakers_speakerlost_body,
                        device.DeviceDisplayName), Translation.general_ok);
                    IsBusy = false;
                    return;
                }
                devicesToConnect.Add(audioDevice);
            }
            Logger.Debug(
                $"Creating Soundspace: Master={masterDevice.DisplayName} [{masterDevice.ChannelState}] Slaves={string.Join(", ", devicesExceptMain.Select(d => d.ToString()))}");

            _cts = new CancellationTokenSource();
            try
            {
                // The action is given 30 seconds; cancellation and timeout are caught, so the
                // steps below still run in those cases.
                await createAction(masterDevice, devicesToConnect, name, _cts.Token).AwaitWithTimeout(TimeSpan.FromSeconds(30), _cts);
            }
            catch (TaskCanceledException)
            {}
            catch (TimeoutException)
            {}

            // Item2 is true only when the player's current device is one of the grouped devices,
            // so the current device is set again only in that case.
            if (masterGroup.Item2) //It means the master device configured was part of the group and so we can use that one
            {
                //Before getting out of this viewmodel we need to set the soundspace as the current device as win we just created
                AudioDevice newMaster = AudioDeviceManager.GetDeviceById(masterDevice.Id);
                if (newMaster != null)
                {
                    Player.SetCurrentDevice(newMaster, true);
                }
            }

            // Closes the selection screen through a presentation hint and then this view model.
            ChangePresentation(new CloseViewModelPresentationHint(typeof(GroupSpeakersSelectionViewModel)));
            Close(this);
        }

        /// <summary>
        /// Prefers the player's current device when it is in the list and marks it as preserved;
        /// otherwise falls back to the first entry with preserveMaster false, or null for an empty
        /// list.
        /// </summary>
        private (SoundspaceDeviceState device, bool preserveMaster) SelectMasterDevice(IEnumerable<SoundspaceDeviceState> devices)
        {
            SoundspaceDeviceState selectedMaster = null;
            bool preserveMaster = false;

            if (Player.CurrentDevice != null)
            {
                selectedMaster = devices.FirstOrDefault(d => d.DeviceId == Player.CurrentDevice.Id);
                preserveMaster = true;
            }

            if (selectedMaster == null)
            {
                selectedMaster = devices.FirstOrDefault();
                preserveMaster = false;
            }

            return (selectedMaster, preserveMaster);
        }

        /// <summary>
        /// Any change in the device manager's collection marks additions as pending; they are
        /// applied straight away only when no drag is running.
        /// </summary>
        private void OnDeviceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //Device have been added, but adding them must wait the drag and drop
            _pendingDeviceAdds = true;
            if (!IsDraggingCandidate && !_isDraggingSelectedDevice)
            {
                CheckAddNewDevices(); //We are not dragging, we can add the new devices
            }
        }

        /// <summary>
        /// Adds only AudioDevices whose Id is not yet in ConnectedSpeakers, so repeated calls do
        /// not create duplicates; removed devices are not handled here.
        /// </summary>
        private void CheckAddNewDevices()
        {
            if (_pendingDeviceAdds)
            {
                _pendingDeviceAdds = false;
                foreach (var device in AudioDeviceManager.Devices.Where(x => x is AudioDevice).Cast<AudioDevice>().Where(x => !ConnectedSpeakers.Any(d => d.DeviceId == x.Id)))
                {
                    var candidateDevice = new CandidateDevice(device);
                    InsertCandidateDevice(candidateDevice);
                    InitialDeviceList.Add(candidateDevice);
                }
                // Lets the derived class react after new candidates have been inserted.
                OnDeviceCollectionChanged();
            }
        }

        /// <summary>
        /// Toggled by the show and hide commands to tell the view whether speakers can be removed.
        /// </summary>
        private void OnHideCanRemoveSpeaker()
        {
            CanRemoveSpeaker = false;
        }

        private void OnShowCanRemoveSpeaker()
        {
            CanRemoveSpeaker = true;
        }

    }
}
