/*
 * Drives a screen for grouping speakers into a soundspace by dragging them from the
 * connected-speaker list into slots. GroupedDevices holds filled slots plus empty placeholder
 * slots whose DeviceId is null. The add, remove and device-collection handlers append a new
 * placeholder while unselected speakers remain. Drag-start handlers set per-channel availability
 * on each slot, and drag-complete handlers reset every slot to unavailable. OnCreate hands the
 * slots to CreateGroup, links the speakers through the audio device manager and waits up to ten
 * seconds for the new soundspace to appear.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using Raldalia.Core.Domain.SoundspaceSelection;

namespace Raldalia.Application.ViewModels.SoundSettings
{
    public class GroupSpeakersViewModel : GroupSpeakersViewModelBase
    {
        //Member variables

        private bool _showEmptyState;

        //Properties

        public ObservableCollection<SoundspaceDeviceState> GroupedDevices { get; } = new ObservableCollection<SoundspaceDeviceState>();

        //Constructor

        public GroupSpeakersViewModel( IAudioDeviceManager audioDeviceManager ) : base( audioDeviceManager )
        {
            
        }

        public bool ShowEmptyState
        {
            get { return _showEmptyState; }
            set { SetProperty( ref _showEmptyState, value ); }
        }

        public bool HasGroupedDevices
        {
            // Counts only filled slots, so a list holding just the placeholder reports false.
            get { return GroupedDevices.Count(x => x.DeviceId != null) > 0; }
        }

        public override async Task OnAppearing()
        {
            await base.OnAppearing();
            // The empty state is decided before the placeholder is added, so it reflects whether
            // any slot existed on arrival.
            InvokeOnMainThread(() =>
            {
                ShowEmptyState = GroupedDevices.Count == 0;
                GroupedDevices.Add( new SoundspaceDeviceState());
            });
        }

        /// <summary>
        /// Counts filled slots against a threshold picked by the two flags, e.g. with two filled
        /// slots: selected and about to complete gives 2 &gt; 1, true; selected but not completing
        /// gives 2 &gt; 2, false; neither flag gives 2 &gt; 1, true.
        /// </summary>
        public override void CheckCanCreate(bool hasBeenSelected, bool isAboutToComplete)
        {
            if (hasBeenSelected)
            {
                CanCreate = GroupedDevices.Count( x => x.DeviceId != null ) > ( isAboutToComplete ? 1 : 2 );
                return;
            }
            CanCreate = GroupedDevices.Count( x => x.DeviceId != null ) > ( isAboutToComplete ? 0 : 1 );
        }

        protected override void OnDeviceCollectionChanged()
        {
            // A placeholder is added only if none exists already, so repeated collection changes
            // never stack several empty slots.
            if( ConnectedSpeakers.Count( x => !x.IsSelected ) > 0 )
            {
                // Make sure there is always an empty slot as long as there are "available/unselected" devices
                if( GroupedDevices.Count( x => x.DeviceId == null ) == 0 )
                {
                    GroupedDevices.Add( new SoundspaceDeviceState() );
                }                    
            }
        }

        protected override void OnAddDeviceToGroup( SoundspaceDeviceState deviceState )
        {
            // First we move the candidate from ConnectedSpeakers to GroupedDevices
            var device = ConnectedSpeakers.First( x => x.DeviceId == deviceState.DeviceId );
            // The index is captured before dispatching, and RemoveAt on the main thread relies on
            // it still pointing at the same device.
            var index = ConnectedSpeakers.IndexOf( device );

            InvokeOnMainThread( () =>
            {
                //.. and insert it into the "new" empty slot
                GroupedDevices[GroupedDevices.Count - 1].ChannelType = deviceState.ChannelType;
                GroupedDevices[GroupedDevices.Count - 1].DeviceDisplayName = device.DeviceDisplayName;
                GroupedDevices[GroupedDevices.Count - 1].DeviceId = device.DeviceId;
                GroupedDevices[GroupedDevices.Count - 1].DeviceImage = device.DeviceImage;

                // Removing and re-adding moves the speaker to the end of ConnectedSpeakers, so
                // selected speakers collect after the unselected ones.
                ConnectedSpeakers.RemoveAt( index );
                device.IsSelected = true;

                ConnectedSpeakers.Add( device );

                //Make sure there is an extra empty slot for the next device
                if( ConnectedSpeakers.Any( x => !x.IsSelected ) )
                {
                    GroupedDevices.Add( new SoundspaceDeviceState() );
                }

                // Creation needs at least two selected speakers, e.g. one selected gives 1 > 1,
                // false.
                CanCreate = ConnectedSpeakers.Count( x => x.IsSelected ) > 1;
            } );
        }

        protected override void OnShowAsAvailable()
        {
            // A candidate being dragged lands in the last slot; a speaker already grouped is found
            // by its id, and First throws InvalidOperationException if no slot has that id.
            int index;
            if (IsDraggingCandidate)
            {
                index = GroupedDevices.Count - 1;
            }
            else
            {
                index = GroupedDevices.IndexOf(GroupedDevices.First(x => x.DeviceId == CurrentlyDraggingDeviceId));
            }
            
            SetAvailabilityOfAllChannels(GroupedDevices[index], SoundspaceChannelAvailability.Available);
        }

        protected override void OnCandidateDragStarted( string deviceId )
        {
            base.OnCandidateDragStarted( deviceId );
            // Dragging replaces the empty-state view with the slots.
            ShowEmptyState = false;
            // If not finished dragging a candidate, don't show last placeholder
            for( int i = 0; i < GroupedDevices.Count - 1; i++ )
            {
                // Filled slots accept only the centre channel while a new candidate is being
                // dragged.
                SetAvailabilityOfAllChannels( GroupedDevices[i], SoundspaceChannelAvailability.Unavailable );
                GroupedDevices[i].CentreChannelAvailability = SoundspaceChannelAvailability.Available;
            }
        }

        protected override void OnCandidateDragComplete( string deviceId )
        {
            base.OnCandidateDragComplete( deviceId );
            // If no slot was filled by the drop, the empty state comes back.
            if (!HasGroupedDevices)
            {
                ShowEmptyState = true;
            }
            for( int i = 0; i < GroupedDevices.Count; i++ )
            {
                SetAvailabilityOfAllChannels(GroupedDevices[i], SoundspaceChannelAvailability.Unavailable);
            }
        }

        protected override void OnSelectedDeviceDragComplete( string deviceId )
        {
            base.OnSelectedDeviceDragComplete( deviceId );
            if (!HasGroupedDevices)
            {
                ShowEmptyState = true;
            }
            // Every slot is reset to unavailable, and only the dragged device's slot has its
            // dragging flag cleared.
            for( int i = 0; i < GroupedDevices.Count; i++ )
            {
                if (GroupedDevices[i].DeviceId == deviceId)
                {
                    GroupedDevices[i].IsDragging = false;
                }
                SetAvailabilityOfAllChannels( GroupedDevices[i], SoundspaceChannelAvailability.Unavailable );
            }
        }

        /// <summary>
        /// Picks the target slot the same way as OnShowAsAvailable and marks just one channel
        /// Selected; the other channels keep their state, and any other channel type changes
        /// nothing.
        /// </summary>
        protected override void OnShowAsSelectable( SoundspaceChannelType channelType )
        {
            int index;
            if (IsDraggingCandidate)
            {
                index = GroupedDevices.Count - 1;
            }
            else
            {
                index = GroupedDevices.IndexOf(GroupedDevices.First(x => x.DeviceId == CurrentlyDraggingDeviceId));
            }

            switch ( channelType )
            {
                case SoundspaceChannelType.Center:
                    GroupedDevices[index].CentreChannelAvailability = SoundspaceChannelAvailability.Selected;
                    break;
                case SoundspaceChannelType.Right:
                    GroupedDevices[index].RightChannelAvailability = SoundspaceChannelAvailability.Selected;
                    break;
                case SoundspaceChannelType.Left:
                    GroupedDevices[index].LeftChannelAvailability = SoundspaceChannelAvailability.Selected;
                    break;
            } 
        }

        protected override void OnSelectedDeviceDragStarted(string deviceId)
        {
            base.OnSelectedDeviceDragStarted(deviceId);

            // The dragged speaker's own slot offers all three channels, while every other slot
            // offers only the centre.
            for (int i = 0; i < GroupedDevices.Count; i++)
            {
                if (GroupedDevices[i].DeviceId == deviceId)
                {
                    GroupedDevices[i].IsDragging = true;
                    SetAvailabilityOfAllChannels(GroupedDevices[i], SoundspaceChannelAvailability.Available);
                }
                else
                {
                    SetAvailabilityOfAllChannels(GroupedDevices[i], SoundspaceChannelAvailability.Unavailable);
                    GroupedDevices[i].CentreChannelAvailability = SoundspaceChannelAvailability.Available;
                }
            }
        }
        
        /// <summary>
        /// The slot is removed first; a speaker that is also in InitialDeviceList is taken out of
        /// ConnectedSpeakers, unmarked, and put back through InsertCandidateDevice.
        /// </summary>
        protected override void OnRemove(string deviceId)
        {
            //Remove from GroupedDevices
            var deviceState = GroupedDevices.FirstOrDefault(g => g.DeviceId == deviceId);
            GroupedDevices.Remove(deviceState);
            //Move back to list of Connected devices (in the correct order)
            if (InitialDeviceList.FirstOrDefault(d => d.DeviceId == deviceState.DeviceId) != null)
            {
                var connectedDevice = ConnectedSpeakers.FirstOrDefault(d => d.DeviceId == deviceId);
                ConnectedSpeakers.Remove(connectedDevice);
                connectedDevice.IsSelected = false;
                InsertCandidateDevice(connectedDevice);
            }
            // Like OnDeviceCollectionChanged, this restores a placeholder only when none is left
            // and an unselected speaker remains.
            if (ConnectedSpeakers.Count(x => !x.IsSelected) > 0)
            {
                if (GroupedDevices.Count(x => x.DeviceId == null) == 0)
                {
                    GroupedDevices.Add(new SoundspaceDeviceState());
                }
            }
            CanCreate = ConnectedSpeakers.Count(x => x.IsSelected) > 1;
        }

        protected override async Task OnCreate()
        {
           // CreateGroup supplies the master, the other speakers, the name and a token to this
           // callback.
           await  CreateGroup(GroupedDevices, async (master, slaves, name, token)=>
            {
               var soundspaceName = await AudioDeviceManager.Link(master, slaves.ToArray(), name, token);
               try
               {
                   // A timeout is logged and not rethrown, so the callback completes normally even
                   // when the new soundspace never appears.
                   await WaitForSoundspace(soundspaceName).AwaitWithTimeout(TimeSpan.FromSeconds(10));
               }
               catch (TimeoutException)
               {
                   Logger.Error($"Soundspace with name {soundspaceName} was not found after link command");
               }

            });
        }
        
        private void OnHideCanRemoveSpeaker()
        {
            CanRemoveSpeaker = false;
        }
        
        private void OnShowCanRemoveSpeaker()
        {
            CanRemoveSpeaker = true;
        }

        /// <summary>
        /// Callers set all three channels here first and then override single channels, such as the
        /// centre, afterwards.
        /// </summary>
        private void SetAvailabilityOfAllChannels( SoundspaceDeviceState deviceState, SoundspaceChannelAvailability availability )
        {
            deviceState.LeftChannelAvailability = availability;
            deviceState.CentreChannelAvailability = availability;
            deviceState.RightChannelAvailability = availability;
        }
    }
}
