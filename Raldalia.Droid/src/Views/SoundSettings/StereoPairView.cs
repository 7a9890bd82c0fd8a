/*
 * Stereo-pair screen: dragging a device from the list onto the left or right target assigns it to
 * that channel, and dragging an occupied slot onto the other target swaps the channels. A slot
 * dropped on the screen's root instead removes its device. OnResume attaches the drag and touch
 * handlers and subscribes to the connected-speaker collection, and OnPause undoes all of it. Slot
 * drags carry their channel name in DragData.Start, which is how the handlers tell them from list
 * drags.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.DroidHelpers.Controls;
using Teltetec.DroidHelpers.Extensions;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;
using MvvmCross.Platform.WeakSubscription;
using Raldalia.Application.ViewModels.SoundSettings;
using Raldalia.Core.Domain.SoundspaceSelection;
using Raldalia.Droid.Controls;
using Raldalia.Droid.Views.Base;

namespace Raldalia.Droid.Views.SoundSettings
{
    [Activity(Theme = "@style/Themes.Fullscreen")]
    public class StereoPairView : GroupSpeakersBaseView<StereoPairViewModel>
    {
        private MvxNotifyCollectionChangedEventSubscription _devicesChanged;
        private ViewGroup _devicesContainer;
        private MvxRecyclerView _devicesRecycler;
        private DropTarget _removeTarget;

        private View _scrollIndicator;
        private View _leftTarget;
        private View _leftHighlight;
        private View _rightTarget;
        private View _rightHighlight;
        private BlurringView _blurBackground;

        public StereoPairView() : base(Resource.Layout.StereoPair)
        {
        }

        protected override void OnResume()
        {
            base.OnResume();

            DevicesContainer.Drag += DevicesContainerDrag;
            LeftTarget.Drag += OnLeftTargetDrag;
            LeftTarget.Touch += OnLeftTargetTouch;
            RightTarget.Drag += OnRightTargetDrag;
            RightTarget.Touch += OnRightTargetTouch;

            // Keeps a subscription that is still live instead of subscribing twice; changes go to
            // the base class's OnConnectedDevicesChanged.
            _devicesChanged = _devicesChanged ?? ViewModel.ConnectedSpeakers.WeakSubscribe(OnConnectedDevicesChanged);
        }

        protected override void OnPause()
        {
            base.OnPause();

            DevicesContainer.Drag -= DevicesContainerDrag;
            LeftTarget.Drag -= OnLeftTargetDrag;
            LeftTarget.Touch -= OnLeftTargetTouch;
            RightTarget.Drag -= OnRightTargetDrag;
            RightTarget.Touch -= OnRightTargetTouch;

            _devicesChanged.Dispose();
            _devicesChanged = null;
        }

        private void DevicesContainerDrag(object sender, View.DragEventArgs e)
        {
            var data = e.Event.LocalState as DragData;
            // Only drags started from a channel slot concern the root; list drags, whose Start is
            // null, are ignored here.
            if (data.Start != "left" && data.Start != "right") return;

            switch (e.Event.Action)
            {
                case DragAction.Started:
                    // During a slot drag the device list is hidden and the remove target shown in
                    // its place; Ended restores both.
                    DevicesRecycler.Visibility = ViewStates.Invisible;
                    RemoveTarget.Visibility = ViewStates.Visible;
                    e.Handled = true;
                    break;

                // Entered and Exited switch the remove target between its Over and Available
                // states, and a drop resets it to Available.
                case DragAction.Entered:
                    RemoveTarget.CurrentState = DropTarget.State.Over;
                    break;

                case DragAction.Exited:
                    RemoveTarget.CurrentState = DropTarget.State.Available;
                    break;

                case DragAction.Drop:
                    RemoveTarget.CurrentState = DropTarget.State.Available;

                    // The remove command runs on a thread-pool task rather than on the UI thread
                    // that delivers the drop.
                    Task.Run(() => ViewModel.RemoveCommand.Execute(data.DeviceId));
                    break;

                case DragAction.Ended:
                    DevicesRecycler.Visibility = ViewStates.Visible;
                    RemoveTarget.Visibility = ViewStates.Invisible;
                    e.Handled = true;
                    break;

                case DragAction.Location:
                    break;

                default:
                    break;
            }
        }

        private void OnLeftTargetDrag(object sender, View.DragEventArgs e)
            => OnTargetDrag(sender, e, LeftHighlight, SoundspaceChannelType.Left);

        private void OnRightTargetDrag(object sender, View.DragEventArgs e)
            => OnTargetDrag(sender, e, RightHighlight, SoundspaceChannelType.Right);

        /// <summary>
        /// Shared by both targets: the highlight shows while a drag hovers over the target and
        /// hides when the drag leaves.
        /// </summary>
        private void OnTargetDrag(object sender, View.DragEventArgs e, View highlight, SoundspaceChannelType channel)
        {
            var data = e.Event.LocalState as DragData;

            switch (e.Event.Action)
            {
                case DragAction.Started:
                    e.Handled = true;
                    break;

                case DragAction.Entered:
                    highlight.Visibility = ViewStates.Visible;
                    break;

                case DragAction.Exited:
                    highlight.Visibility = ViewStates.Invisible;
                    break;

                case DragAction.Drop:
                    e.Handled = true;

                    // A slot dropped on the other channel's target swaps the channels: left onto
                    // right executes SwitchChannelsCommand with true, and right onto left with
                    // false.
                    if (data.Start == "left" && channel != SoundspaceChannelType.Left)
                    {
                        ViewModel.SwitchChannelsCommand.Execute(true);
                        return;
                    }

                    if (data.Start == "right" && channel != SoundspaceChannelType.Right)
                    {
                        ViewModel.SwitchChannelsCommand.Execute(false);
                        return;
                    }

                    // Any other drop assigns the dragged device to this target's channel; this
                    // covers a list drag and a slot dropped back on its own target.
                    var slot = new SoundspaceDeviceState
                    {
                        ChannelType = channel,
                        DeviceId = data.DeviceId
                    };
                    ViewModel.AddDeviceToGroupCommand.Execute(slot);
                    break;

                case DragAction.Ended:
                    e.Handled = true;
                    break;

                default:
                    break;
            }
        }

        private void OnLeftTargetTouch(object sender, View.TouchEventArgs e)
            => StartDragFromChannel(sender, e, ViewModel.LeftSlot);

        private void OnRightTargetTouch(object sender, View.TouchEventArgs e)
            => StartDragFromChannel(sender, e, ViewModel.RightSlot);

        private void StartDragFromChannel(object sender, View.TouchEventArgs e, SoundspaceDeviceState device)
        {
            // Unlike list items, a slot starts its drag on the first touch down, without waiting
            // for movement.
            if (e.Event.Action == MotionEventActions.Down)
            {
                var view = sender as View;
                // Start is the channel name in lowercase, so SoundspaceChannelType.Left becomes
                // left, the value the drag handlers compare against.
                var data = new DragData(device.DeviceId, device.ChannelType.ToString().ToLowerInvariant());
                // The shadow's touch point is the touch position shifted 55 dp up and left. At a
                // density of 2, a touch at (150, 150) gives (40, 40). If either result is not
                // positive, the shadow builder falls back to its three-quarter default.
                var shadow = new ImageDragShadowBuilder(
                    Android.App.Application.Context,
                    GetDeviceDragImageResourceId(device.DeviceImage),
                    e.Event.GetX() - 55.DpToPixels(),
                    e.Event.GetY() - 55.DpToPixels());

                if ((int)Build.VERSION.SdkInt >= 24)
                {
                    view.StartDragAndDrop(null, shadow, data, 0);
                }
                else
                {
                    view.StartDrag(null, shadow, data, 0);
                }
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Views are looked up on first use and cached; the devices container is the layout's root
        /// view.
        /// </summary>
        protected override ViewGroup DevicesContainer
            => _devicesContainer ?? (_devicesContainer = FindViewById<ViewGroup>(Resource.Id.root));

        protected override MvxRecyclerView DevicesRecycler
            => _devicesRecycler ?? (_devicesRecycler = FindViewById<MvxRecyclerView>(Resource.Id.devices));

        protected override DropTarget RemoveTarget
            => _removeTarget ?? (_removeTarget = FindViewById<DropTarget>(Resource.Id.removeTarget));

        protected override BlurringView BlurBackground
            => _blurBackground ?? (_blurBackground = FindViewById<BlurringView>(Resource.Id.blurView));

        private View LeftTarget
            => _leftTarget ?? (_leftTarget = FindViewById<View>(Resource.Id.leftTarget));

        private View LeftHighlight
            => _leftHighlight ?? (_leftHighlight = FindViewById<View>(Resource.Id.leftHighlight));

        private View RightTarget
            => _rightTarget ?? (_rightTarget = FindViewById<View>(Resource.Id.rightTarget));

        private View RightHighlight
            => _rightHighlight ?? (_rightHighlight = FindViewById<View>(Resource.Id.rightHighlight));
    }
}
