/*
 * Shows the connected speakers and groups and routes the user to settings, grouping or adding a
 * speaker. On appearing it initialises the device manager and asks each speaker for missing
 * settings. It also subscribes to changes in the device collection so the grouping command's
 * availability stays current. The subscription is disposed on disappearing and recreated on the
 * next appearance. Selecting an entry opens a speaker by Id or a group by Name.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Teltetec.Core.Domain.DeltaModule.Model;
using Raldalia.Application.ViewModels.FTU;
using Raldalia.Core.Domain.Ftu.Model;
using Raldalia.Core.Domain.Strings;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.WeakSubscription;

namespace Raldalia.Application.ViewModels.SoundSettings
{
    public class SpeakerSelectionViewModel : ViewModelBase
    {
        private readonly IAudioDeviceManager _deviceManager;
        private readonly IFtuState _ftuState;

        private MvxCommand<AudioDeviceBase> _deviceSelectedCommand;
        private MvxAsyncCommand _addSpeakerCommand;
        private MvxCommand _selectGroupTypeCommand;
        /// <summary>
        /// Held so the weak subscription stays alive while the view is shown; null means not
        /// subscribed.
        /// </summary>
        private MvvmCross.Platform.WeakSubscription.MvxNotifyCollectionChangedEventSubscription _devicesChanged;

        public SpeakerSelectionViewModel(IAudioDeviceManager audioDeviceManager, IFtuState ftuState)
        {
            _deviceManager = audioDeviceManager;
            _ftuState = ftuState;
            ViewTitle = Translation.speakerselect_viewtitle;
        }

        /// <summary>
        /// Exposes the manager's collection itself, so the view sees additions and removals
        /// directly.
        /// </summary>
        public ObservableCollection<AudioDeviceBase> ConnectedSpeakers => _deviceManager.Devices;

        public MvxCommand<AudioDeviceBase> DeviceSelectedCommand => _deviceSelectedCommand ?? (_deviceSelectedCommand = new MvxCommand<AudioDeviceBase>(ShowSpeakerSettings));

        public MvxAsyncCommand AddSpeakerCommand => _addSpeakerCommand ?? (_addSpeakerCommand = new MvxAsyncCommand(AddSpeaker));

        public MvxCommand SelectGroupTypeCommand => _selectGroupTypeCommand ?? (_selectGroupTypeCommand = new MvxCommand(GroupSpeakerSelection, CanGroupSpeakers));

        public override bool SupportsMiniPlayer => true;

        public override async System.Threading.Tasks.Task OnAppearing()
        {
            _deviceManager.Initialise();

            // Iterates a copy, so changes to Devices during the requests do not break the
            // enumeration; groups are skipped.
            foreach (var device in _deviceManager.Devices.ToArray().Where(d => d is AudioDevice).Cast<AudioDevice>())
            {
                _deviceManager.RequestMissingDeviceSettings(device);
            }

            // Reuses an existing subscription instead of adding a second handler if the view
            // appears again without disappearing.
            _devicesChanged = _devicesChanged ?? _deviceManager.Devices.WeakSubscribe(OnDevicesChanged);

            // Refreshes availability because devices may have changed while the view was hidden.
            SelectGroupTypeCommand.RaiseCanExecuteChanged();

            await base.OnAppearing();
        }

        public override System.Threading.Tasks.Task OnDisappearing()
        {
            _devicesChanged?.Dispose();
            // Cleared so the next OnAppearing subscribes again.
            _devicesChanged = null;

            return base.OnDisappearing();
        }

        /// <summary>
        /// An entry that is neither an AudioDevice nor a SoundSpace opens nothing.
        /// </summary>
        private void ShowSpeakerSettings(AudioDeviceBase device)
        {
            // Speakers are opened by their Id, groups by their Name.
            if (device is AudioDevice) ShowViewModel<SoundSettingsViewModel>(new { deviceId = (device as AudioDevice).Id });

            if (device is SoundSpace) ShowViewModel<GroupDetailsViewModel>(new { name = (device as SoundSpace).Name });
        }

        private void GroupSpeakerSelection()
        {
            ShowViewModel<GroupSpeakersSelectionViewModel>();
        }

        public bool CanGroupSpeakers()
        {
            // Only individual speakers count; for example, one speaker plus one group gives 1,
            // which disables grouping.
            return _deviceManager.Devices.Where(d => d is AudioDevice).Count() > 1;
        }

        private async System.Threading.Tasks.Task AddSpeaker()
        {
            // Setup state is resumed before navigating, so the setup flow starts from it, flagged
            // as re-entered from the app.
            await _ftuState.ResumeSpeakerSetup();
            ShowViewModel<FtuHomeViewModel>(new { reenteringFlowFromApp = true });
        }

        private void OnDevicesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SelectGroupTypeCommand.RaiseCanExecuteChanged();
        }
    }
}
