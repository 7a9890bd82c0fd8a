/*
 * Drag-and-drop screen for building a speaker group. Connected speakers are dragged onto target
 * rows of the grouped-devices list, and a grouped device is dragged from its row onto a remove
 * target. OnResume attaches the container drag handler, a messenger subscription for
 * DeviceDragMessage and weak subscriptions to the view model's GroupedDevices and
 * ConnectedSpeakers. OnPause disposes all of them, so they exist only while the screen is resumed.
 * The nested adapter builds a view holder per row that starts drags from the row's device image
 * and turns drops on its target into AddDeviceToGroupCommand. The empty-state panel and the groups
 * list swap by alpha, depending on how many grouped devices remain.
 */
using System;
using System.Windows.Input;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Views.Animations;
using Android.Widget;
using Teltetec.ApplicationHelpers.ViewModels;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.DroidHelpers.Controls;
using Teltetec.DroidHelpers.Extensions;
using Teltetec.Droid.Extensions;
using Raldalia.Application.ViewModels.SoundSettings;
using Raldalia.Core.Domain.SoundspaceSelection;
using Raldalia.Droid.Controls;
using Raldalia.Droid.Messages;
using Raldalia.Droid.Views.Base;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using MvvmCross.Plugins.Messenger;

namespace Raldalia.Droid.Views.SoundSettings
{
    using System.Collections.Specialized;
    using System.Threading.Tasks;
    using global::Android.Animation;
    using global::Android.Support.V7.Widget;
    using global::Android.Views;
    using Base;
    using MvvmCross.Platform.WeakSubscription;

    [Activity(
        Theme = "@style/Themes.Fullscreen"
    )]
    public class GroupSpeakersView : GroupSpeakersBaseView<GroupSpeakersViewModel>
    {
        /// <summary>
        /// These weak collection-change subscriptions are held so they can be disposed in OnPause,
        /// which ends their delivery.
        /// </summary>
        private MvxNotifyCollectionChangedEventSubscription _groupsChanged;
        private MvxNotifyCollectionChangedEventSubscription _devicesChanged;
        /// <summary>
        /// Messenger token for DeviceDragMessage. Each message becomes an EmptyStateDrag call.
        /// </summary>
        private MvxSubscriptionToken _emptyStateDrag;

        private ViewGroup _devicesContainer;
        private MvxRecyclerView _devicesRecycler;
        private MvxRecyclerView _groupedDevicesRecycler;
        private DropTarget _removeTarget;
        private View _scrollIndicator;
        private View _emptyState;
        private View _groupsList;
        private BlurringView _blurBackground;

        public GroupSpeakersView() : base(Resource.Layout.View_GroupSpeakers)
        {
        }

        protected override void OnContentSet()
        {
            base.OnContentSet();
            // The adapter reuses this activity's binding context, so each row can reach the view
            // model's AddDeviceToGroupCommand.
            GroupedDevicesRecycler.Adapter = new GroupsRecyclerAdapter((IMvxAndroidBindingContext)BindingContext);
        }

        protected override void OnResume()
        {
            base.OnResume();

            DevicesContainer.Drag += DevicesContainerDrag;

            // The ?? keeps one subscription across repeated resumes, and OnPause nulls the field
            // so the next resume subscribes again. Each message's drag event is wrapped in new
            // DragEventArgs, with handled set to false, and passed to EmptyStateDrag.
            _emptyStateDrag = _emptyStateDrag ?? Mvx.Resolve<IMvxMessenger>().Subscribe<DeviceDragMessage>(obj => EmptyStateDrag(this, new View.DragEventArgs(false, obj.Event)));
            _groupsChanged = _groupsChanged ?? ViewModel.GroupedDevices.WeakSubscribe(OnGroupedDevicesChanged);

            _devicesChanged = _devicesChanged ?? ViewModel.ConnectedSpeakers.WeakSubscribe(OnConnectedDevicesChanged);
        }

        protected override void OnPause()
        {
            base.OnPause();

            DevicesContainer.Drag -= DevicesContainerDrag;
            // These Dispose calls expect OnResume to have set each field.
            _emptyStateDrag.Dispose();
            _emptyStateDrag = null;
            _groupsChanged.Dispose();
            _groupsChanged = null;
            _devicesChanged.Dispose();
            _devicesChanged = null;
        }

        private void OnGroupedDevicesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions are handled here. After a drop, the drop handler's delayed check
            // decides whether the empty state returns.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // The list is shown only above a count of 1. At exactly 1, the drop and drag-end
                // checks show the empty state instead.
                if (ViewModel.GroupedDevices.Count > 1)
                {
                    EmptyState.Alpha = 0;
                    GroupsList.Alpha = 1;
                }

                try
                {
                    // The scroll is posted to run 50 ms later on the view's queue, moving down by
                    // 50 dp converted to pixels.
                    GroupedDevicesRecycler.PostDelayed(() =>
                    {
                        GroupedDevicesRecycler.SmoothScrollBy(0, 50.DpToPixels());
                    }, 50);
                }
                catch (Exception ex)
                {
                    // Only exceptions from posting the scroll are caught here. They are logged
                    // with the new item's index. Errors inside the delayed lambda happen later,
                    // outside this try.
                    Logger.Warning(string.Format("Exception when attempting to scroll to row {0}: {1}", e.NewStartingIndex, ex.Message));
                }
            }
        }

        private void DevicesContainerDrag(object sender, View.DragEventArgs e)
        {
            // Drags carry DragData as their local state. Only drags that began on a group row
            // ("row") are handled, so drags from the speaker list pass through.
            var data = e.Event.LocalState as DragData;
            if (data.Start != "row") return;

            switch (e.Event.Action)
            {
                // Accepting Started makes the container receive the later events of this drag. The
                // device list is hidden and the remove target is shown in its place.
                case DragAction.Started:
                    DevicesRecycler.Visibility = ViewStates.Invisible;
                    RemoveTarget.Visibility = ViewStates.Visible;
                    e.Handled = true;
                    break;
                case DragAction.Entered:
                    RemoveTarget.CurrentState = DropTarget.State.Over;
                    break;
                case DragAction.Exited:
                    RemoveTarget.CurrentState = DropTarget.State.Available;
                    break;
                case DragAction.Drop:
                    RemoveTarget.CurrentState = DropTarget.State.Available;
                    // The removal runs on a thread-pool task, so the drop callback returns at
                    // once.
                    Task.Run(() => ViewModel.RemoveCommand.Execute(data.DeviceId));
                    // After 25 ms the count is checked again. If only 1 entry remains, the empty
                    // state fades in and the list fades out over 250 ms.
                    GroupedDevicesRecycler.PostDelayed(() =>
                    {
                        if (ViewModel.GroupedDevices.Count == 1)
                        {
                            EmptyState.Animate().Alpha(1).SetDuration(250).Start();
                            GroupsList.Animate().Alpha(0).SetDuration(250).Start();
                        }
                    }, 25);
                    break;
                case DragAction.Ended:
                    // Ended arrives whether or not the drop landed here. It restores the device
                    // list and hides the remove target.
                    DevicesRecycler.Visibility = ViewStates.Visible;
                    RemoveTarget.Visibility = ViewStates.Invisible;
                    e.Handled = true;
                    break;
            }
        }

        private void EmptyStateDrag(object sender, View.DragEventArgs e)
        {
            // When any device drag starts, the groups list fades in over the empty state. When it
            // ends, the 25 ms check restores the empty state if the count is still 1.
            switch (e.Event.Action)
            {
                case DragAction.Started:
                    EmptyState.Animate().Alpha(0).SetDuration(250).Start();
                    GroupsList.Animate().Alpha(1).SetDuration(250).Start();
                    e.Handled = true;
                    break;
                case DragAction.Ended:
                    GroupedDevicesRecycler.PostDelayed(() =>
                    {
                        if (ViewModel.GroupedDevices.Count == 1)
                        {
                            EmptyState.Animate().Alpha(1).SetDuration(250).Start();
                            GroupsList.Animate().Alpha(0).SetDuration(250).Start();
                        }
                    }, 25);
                    break;
            }
        }

        /// <summary>
        /// Each of these view properties finds its view once and caches it. A null result is looked
        /// up again on the next access.
        /// </summary>
        protected override ViewGroup DevicesContainer
        {
            get { return _devicesContainer ?? (_devicesContainer = FindViewById<ViewGroup>(Resource.Id.DevicesContainer)); }
        }
        protected override MvxRecyclerView DevicesRecycler
        {
            get { return _devicesRecycler ?? (_devicesRecycler = FindViewById<MvxRecyclerView>(Resource.Id.DevicesList)); }
        }
        protected MvxRecyclerView GroupedDevicesRecycler
        {
            get { return _groupedDevicesRecycler ?? (_groupedDevicesRecycler = FindViewById<MvxRecyclerView>(Resource.Id.GroupedDevicesList)); }
        }
        protected override DropTarget RemoveTarget
        {
            get { return _removeTarget ?? (_removeTarget = FindViewById<DropTarget>(Resource.Id.RemoveTarget)); }
        }
        protected override BlurringView BlurBackground
        {
            get { return _blurBackground ?? (_blurBackground = FindViewById<BlurringView>(Resource.Id.BlurBackground)); }
        }
        protected View EmptyState
        {
            get { return _emptyState ?? (_emptyState = FindViewById<View>(Resource.Id.EmptyStateContainer)); }
        }
        protected View GroupsList
        {
            get { return _groupsList ?? (_groupsList = FindViewById<View>(Resource.Id.GroupsList)); }
        }

        /// <summary>
        /// Row adapter whose view holders receive the view model's AddDeviceToGroupCommand.
        /// </summary>
        private class GroupsRecyclerAdapter : MvxRecyclerAdapter
        {
            public GroupsRecyclerAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
            {
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                // Each row gets its own binding context, built over the parent's context and the
                // shared inflater holder, with a null source until the row is bound.
                var context = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder, null);
                // viewType is ignored, so every row uses GroupSpeakersItem_Group. The command is
                // read from the adapter binding context's DataContext, cast to
                // GroupSpeakersViewModel.
                return new GroupsRecyclerViewHolder(context.BindingInflate(Resource.Layout.GroupSpeakersItem_Group, parent, false), context, ((GroupSpeakersViewModel)((IMvxDataConsumer) BindingContext).DataContext).AddDeviceToGroupCommand);
            }
        }

        private class GroupsRecyclerViewHolder : MvxRecyclerViewHolder
        {
            /// <summary>
            /// _targetDual receives drops, and _deviceDual is the image a drag starts from.
            /// </summary>
            private readonly DropTarget _targetDual;
            private readonly ImageView _deviceDual;
            private readonly ICommand _addDeviceCommand;

            public GroupsRecyclerViewHolder(View itemView, IMvxAndroidBindingContext context, ICommand addDeviceCommand) : base(itemView, context)
            {
                _targetDual = ItemView.FindViewById<DropTarget>(Resource.Id.Target2);
                _deviceDual = ItemView.FindViewById<ImageView>(Resource.Id.DevicePhoto2);
                _addDeviceCommand = addDeviceCommand;

                // Handlers attach once per holder and detach only in Dispose, not on recycle. A
                // recycled holder keeps listening and reads its new DataContext on each event.
                AttachDragEvents();
            }

            public override void OnViewRecycled()
            {
                base.OnViewRecycled();

                // Recycling resets the target to Default, so a reused row does not show the state
                // of its previous item.
                _targetDual.CurrentState = DropTarget.State.Default;
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    DetachDragEvents();
                }
                base.Dispose(disposing);
            }

            private void AttachDragEvents()
            {
                _targetDual.Drag += OnDropTargetDrag;
                _deviceDual.Touch += DeviceTouch;
            }

            private void DetachDragEvents()
            {
                _targetDual.Drag -= OnDropTargetDrag;
                _deviceDual.Touch -= DeviceTouch;
            }

            /// <summary>
            /// A row with a device (deviceId non-null) reacts only to a drag of its own device; an
            /// empty row ignores drags whose Start is null.
            /// </summary>
            private void OnDropTargetDrag(object sender, View.DragEventArgs e)
            {
                var dragData = e.Event.LocalState as DragData;
                var deviceId = ((SoundspaceDeviceState)DataContext).DeviceId;
                if (dragData.Start == "row" && !string.Equals(deviceId, dragData.DeviceId)) return;
                if (dragData.Start == null && deviceId != null) return;

                var target = sender as DropTarget;
                // Only _targetDual has this handler attached, so channelType ends up NotSet.
                var channelType = SoundspaceChannelType.Center;
                if (sender == _targetDual)
                    channelType = SoundspaceChannelType.NotSet;
                SoundspaceDeviceState device = null;

                switch (e.Event.Action)
                {
                    case DragAction.Started:
                        // Started marks the target Available and accepts the drag, so later events
                        // reach this target.
                        target.CurrentState = DropTarget.State.Available;
                        e.Handled = true;
                        break;
                    case DragAction.Entered:
                        target.CurrentState = DropTarget.State.Over;
                        break;
                    case DragAction.Exited:
                        target.CurrentState = DropTarget.State.Available;
                        break;
                    case DragAction.Drop:
                        e.Handled = true;
                        // On a drop, the target always turns Unavailable, but the device is added
                        // only when the row is empty.
                        _targetDual.CurrentState = DropTarget.State.Unavailable;

                        device = new SoundspaceDeviceState { ChannelType = channelType, DeviceId = dragData.DeviceId };
                        if(deviceId == null) _addDeviceCommand.Execute(device);
                        break;
                    case DragAction.Ended:
                        // After the drag ends, an empty row returns to Default and a filled row
                        // shows Over.
                        target.CurrentState = deviceId == null ? DropTarget.State.Default : DropTarget.State.Over;
                        e.Handled = true;
                        break;
                }
            }

            private void DeviceTouch(object sender, View.TouchEventArgs e)
            {
                // Only a Down event starts a drag. It carries the device id and the "row" marker
                // that the container and row handlers check. Other touch events are left
                // unhandled.
                if (e.Event.Action == MotionEventActions.Down)
                {
                    var imageView = sender as ImageView;
                    var device = (SoundspaceDeviceState)DataContext;
                    var dragData = new DragData(device.DeviceId, "row");
                    var dragShadow = new ImageDragShadowBuilder(Android.App.Application.Context, GetDeviceDragImageResourceId(device.DeviceImage), e.Event.GetX() - 10.DpToPixels(), e.Event.GetY() - 10.DpToPixels());

                    // API 24 and later use StartDragAndDrop, which replaced the deprecated
                    // StartDrag. Both calls take the same arguments.
                    if ((int)global::Android.OS.Build.VERSION.SdkInt >= 24)
                        imageView.StartDragAndDrop(null, dragShadow, dragData, 0);
                    else imageView.StartDrag(null, dragShadow, dragData, 0);
                    e.Handled = true;
                    return;
                }
                e.Handled = false;
            }
        }
    }
}
