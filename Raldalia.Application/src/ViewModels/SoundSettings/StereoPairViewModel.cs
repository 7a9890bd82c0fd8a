/*
 * Builds a stereo pair by filling a left slot and a right slot with connected speakers, on top of
 * a base class that supplies the speaker list, the drag callbacks and the group creation flow. As
 * devices are dragged, dropped or removed, the base calls the overrides here, and each one updates
 * the slots and their highlight states. The slot setters raise no notifications, so every change
 * to a slot ends in RaiseDeviceInfoPropertyChanged to refresh the derived display properties.
 * OnCreate passes both slots to CreateGroup, then sends channel and balance commands once the new
 * soundspace appears.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.SettingStates;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using Raldalia.Core.Domain.Strings;
using Raldalia.Core.Domain.SoundspaceSelection;
using Raldalia.Core.Domain.Presets.Model;
using MvvmCross.Core.ViewModels;

#endregion

namespace Raldalia.Application.ViewModels.SoundSettings
{
    public class StereoPairViewModel : GroupSpeakersViewModelBase
    {
        private MvxCommand<bool> _switchChannelsCommand;
        private MvxCommand<SoundspaceChannelType> _showChannelAsAvailableCommand;

        /// <summary>
        /// The highlight state of each slot's drop target: Default when idle, Available while it
        /// can accept a drop, and Selected when it is marked as holding or receiving a device.
        /// </summary>
        private SoundspaceChannelAvailability _leftSlotAvailability = SoundspaceChannelAvailability.Default;
        private SoundspaceChannelAvailability _rightSlotAvailability = SoundspaceChannelAvailability.Default;

        public StereoPairViewModel(IAudioDeviceManager deviceManager) : base(deviceManager)
        {
        }

        public SoundspaceDeviceState LeftSlot { get; private set; }

        public SoundspaceDeviceState RightSlot { get; private set; }

        /// <summary>
        /// A slot counts as available only while it is empty.
        /// </summary>
        public bool IsLeftSlotAvailable { get { return LeftSlot == null; } }
        public bool IsRightSlotAvailable { get { return RightSlot == null; } }

        /// <summary>
        /// An empty slot shows a translated placeholder name instead of a device name.
        /// </summary>
        public string LeftDeviceText { get { return LeftSlot?.DeviceDisplayName ?? Translation.stereopair_defaultspeakername_left; } }
        public string RightDeviceText { get { return RightSlot?.DeviceDisplayName ?? Translation.stereopair_defaultspeakername_right; } }

        public AudioDeviceImage? LeftDeviceImage { get { return LeftSlot?.DeviceImage; } }
        public AudioDeviceImage? RightDeviceImage { get { return RightSlot?.DeviceImage; } }

        public MvxCommand<bool> SwitchChannelsCommand { get { return _switchChannelsCommand ?? (_switchChannelsCommand = new MvxCommand<bool>(OnSwitchChannels)); }}

        public MvxCommand<SoundspaceChannelType> ShowChannelAsAvailableCommand { get { return _showChannelAsAvailableCommand ?? (_showChannelAsAvailableCommand = new MvxCommand<SoundspaceChannelType>(OnShowChannelAsAvailable)); } }

        public SoundspaceChannelAvailability LeftSlotAvailability
        {
            get { return _leftSlotAvailability; }
            set { SetProperty(ref _leftSlotAvailability, value); }
        }

        public SoundspaceChannelAvailability RightSlotAvailability
        {
            get { return _rightSlotAvailability; }
            set { SetProperty(ref _rightSlotAvailability, value); }
        }

        /// <summary>
        /// With hasBeenSelected false, creation is allowed if both slots are filled, or if one is
        /// filled and isAboutToComplete is true. For example, a filled left slot, an empty right
        /// slot and isAboutToComplete true give true. With hasBeenSelected true, both slots must be
        /// filled and isAboutToComplete must also be true.
        /// </summary>
        public override void CheckCanCreate(bool hasBeenSelected, bool isAboutToComplete)
        {
            var partialyComplete = !IsLeftSlotAvailable || !IsRightSlotAvailable;
            var allComplete = !IsLeftSlotAvailable && !IsRightSlotAvailable;

            if (hasBeenSelected == false)
            {
                CanCreate = allComplete || (partialyComplete && isAboutToComplete);
            }
            else if (hasBeenSelected == true)
            {
                CanCreate = allComplete && isAboutToComplete;
            }
        }

        /// <summary>
        /// Only empty slots are highlighted as drop targets.
        /// </summary>
        protected override void OnShowAsAvailable()
        {
            if (LeftSlot == null)
                LeftSlotAvailability = SoundspaceChannelAvailability.Available;

            if (RightSlot == null)
                RightSlotAvailability = SoundspaceChannelAvailability.Available;
        }

        /// <summary>
        /// The matching speaker is moved to the end of ConnectedSpeakers and marked selected; First
        /// throws if no speaker has that device id. The dropped state then fills the slot named by
        /// its channel type, with any type other than Left going right, and copies the speaker's
        /// display name and image into it.
        /// </summary>
        protected override void OnAddDeviceToGroup(SoundspaceDeviceState deviceState)
        {
            var candidate = ConnectedSpeakers.First(x => x.DeviceId == deviceState.DeviceId);

            var index = ConnectedSpeakers.IndexOf(candidate);
            ConnectedSpeakers.RemoveAt(index);
            candidate.IsSelected = true;
            ConnectedSpeakers.Add(candidate);

            if (deviceState.ChannelType == SoundspaceChannelType.Left)
            {
                LeftSlot = deviceState;
                LeftSlot.DeviceDisplayName = candidate.DeviceDisplayName;
                LeftSlot.DeviceImage = candidate.DeviceImage;
            }
            else
            {
                RightSlot = deviceState;
                RightSlot.DeviceDisplayName = candidate.DeviceDisplayName;
                RightSlot.DeviceImage = candidate.DeviceImage;
            }

            // Creation is enabled only once both slots hold a device.
            CanCreate = LeftSlot != null && RightSlot != null;

            RaiseDeviceInfoPropertyChanged();
        }

        /// <summary>
        /// When a candidate drag ends, empty slots lose their highlight and filled slots keep
        /// whatever state they had.
        /// </summary>
        protected override void OnCandidateDragComplete(string deviceId)
        {
            base.OnCandidateDragComplete(deviceId);

            if (LeftSlot == null)
                LeftSlotAvailability = SoundspaceChannelAvailability.Default;

            if (RightSlot == null)
                RightSlotAvailability = SoundspaceChannelAvailability.Default;

            RaiseDeviceInfoPropertyChanged();
        }

        /// <summary>
        /// Any channel type other than Left marks the right slot.
        /// </summary>
        protected override void OnShowAsSelectable(SoundspaceChannelType channelType)
        {
            if (channelType == SoundspaceChannelType.Left)
                LeftSlotAvailability = SoundspaceChannelAvailability.Selected;
            else
                RightSlotAvailability = SoundspaceChannelAvailability.Selected;
        }

        /// <summary>
        /// After a selected device's drag ends, each slot's highlight is reset from its contents:
        /// Selected if filled, Default if empty.
        /// </summary>
        protected override void OnSelectedDeviceDragComplete(string deviceId)
        {
            base.OnSelectedDeviceDragComplete(deviceId);

            if (LeftSlot == null)
                LeftSlotAvailability = SoundspaceChannelAvailability.Default;
            else
                LeftSlotAvailability = SoundspaceChannelAvailability.Selected;

            if (RightSlot == null)
                RightSlotAvailability = SoundspaceChannelAvailability.Default;
            else
                RightSlotAvailability = SoundspaceChannelAvailability.Selected;
        }

        /// <summary>
        /// Intentionally empty, so collection changes leave both slots untouched.
        /// </summary>
        protected override void OnDeviceCollectionChanged()
        {
        }

        /// <summary>
        /// Both slots are passed in left-then-right order. The callback creates the pair from the
        /// master and the first of the slaves, as CreateGroup hands them over.
        /// </summary>
        protected override async Task OnCreate()
        {
            await CreateGroup(new List<SoundspaceDeviceState> { LeftSlot, RightSlot }, async (master, slaves, name,token) =>
            {
                var soundspaceName = await AudioDeviceManager.CreateStereoPair(master, slaves.First(), name, true, null);

                try
                {
                    // Waits up to 10 seconds for the new soundspace. On a timeout it logs and
                    // returns, so neither speaker receives channel or balance commands.
                    await WaitForSoundspace(soundspaceName).AwaitWithTimeout(TimeSpan.FromSeconds(10));
                }
                catch (TimeoutException)
                {
                    Logger.Error(string.Format("Soundspace with name {0} was not found after link command", soundspaceName));
                    return;
                }

                // The devices are looked up by slot id only after the soundspace exists. Each one
                // then gets its channel assignment followed by the same balance value.
                var leftSpeaker = AudioDeviceManager.GetDeviceById(LeftSlot.DeviceId);
                var rightSpeaker = AudioDeviceManager.GetDeviceById(RightSlot.DeviceId);

                Logger.Debug(string.Format("Setting {0} as LEFT channel", leftSpeaker.DisplayName));
                AudioDeviceManager.SendCommand(new SetChannelDeviceCommand(ChannelState.Left), leftSpeaker);
                AudioDeviceManager.SendCommand(new SetBalanceCommand(17), leftSpeaker);

                Logger.Debug(string.Format("Setting {0} as RIGHT channel", rightSpeaker.DisplayName));
                AudioDeviceManager.SendCommand(new SetChannelDeviceCommand(ChannelState.Right), rightSpeaker);
                AudioDeviceManager.SendCommand(new SetBalanceCommand(17), rightSpeaker);
            });
        }

        /// <summary>
        /// A device id that does not match the left slot clears the right slot. The speaker then
        /// returns to the candidate list unselected through InsertCandidateDevice. Creation is
        /// disabled because a slot is now empty.
        /// </summary>
        protected override void OnRemove(string deviceId)
        {
            if (LeftSlot?.DeviceId == deviceId)
            {
                LeftSlot = null;
                LeftSlotAvailability = SoundspaceChannelAvailability.Default;
            }
            else
            {
                RightSlot = null;
                RightSlotAvailability = SoundspaceChannelAvailability.Default;
            }

            var candidate = ConnectedSpeakers.FirstOrDefault(d => d.DeviceId == deviceId);
            ConnectedSpeakers.Remove(candidate);
            candidate.IsSelected = false;
            InsertCandidateDevice(candidate);

            CanCreate = false;

            RaiseDeviceInfoPropertyChanged();
        }

        /// <summary>
        /// This command handler marks one slot as a drop target whether or not it is filled; any
        /// type other than Left marks the right slot.
        /// </summary>
        private void OnShowChannelAsAvailable(SoundspaceChannelType channelType)
        {
            if (channelType == SoundspaceChannelType.Left)
                LeftSlotAvailability = SoundspaceChannelAvailability.Available;
            else
                RightSlotAvailability = SoundspaceChannelAvailability.Available;
        }

        /// <summary>
        /// With fromLeft true, a clone of the left state becomes the right slot with its channel
        /// set to Right, and a clone of the old right state, or null, becomes the left slot with
        /// the Default highlight. With fromLeft false the roles are mirrored. Cloning means the
        /// channel change never touches the instance that was moved.
        /// </summary>
        private void OnSwitchChannels(bool fromLeft)
        {
            Logger.Debug(string.Format("OnSwitchChannels: LEFT={0} RIGHT={1}", LeftSlot, RightSlot));

            if (fromLeft)
            {
                var old = RightSlot?.Clone();
                RightSlot = LeftSlot.Clone();
                RightSlot.ChannelType = SoundspaceChannelType.Right;

                LeftSlot = old;
                LeftSlotAvailability = SoundspaceChannelAvailability.Default;
            }
            else
            {
                var old = LeftSlot?.Clone();
                LeftSlot = RightSlot.Clone();
                LeftSlot.ChannelType = SoundspaceChannelType.Left;

                RightSlot = old;
                RightSlotAvailability = SoundspaceChannelAvailability.Default;
            }

            RaiseDeviceInfoPropertyChanged();
        }

        /// <summary>
        /// Refreshes all six derived bindings. The slot properties have private auto setters that
        /// raise nothing, so every code path that changes a slot must call this.
        /// </summary>
        private void RaiseDeviceInfoPropertyChanged()
        {
            RaisePropertyChanged(() => LeftDeviceText);
            RaisePropertyChanged(() => RightDeviceText);
            RaisePropertyChanged(() => LeftDeviceImage);
            RaisePropertyChanged(() => RightDeviceImage);
            RaisePropertyChanged(() => IsLeftSlotAvailable);
            RaisePropertyChanged(() => IsRightSlotAvailable);
        }
    }

    /// <summary>
    /// A plain data holder that groups a name with lists of presets and audio sources.
    /// </summary>
    public class AudioSourcesGroup
    {
        public string  Name { get; set; }
        public List<PresetInfo> Presets { get; set; }
        public List<RaldaliaAudioSourceInfo> Sources { get; set; }
    }
}
