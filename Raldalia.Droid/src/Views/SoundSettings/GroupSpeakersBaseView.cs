/*
 * Shared base for speaker-grouping activities that show a horizontal list of candidate devices,
 * which the user drags onto drop targets. OnContentSet gives the recycler an adapter whose holders
 * turn a mostly vertical movement on a device icon into an Android drag. That drag carries a
 * DragData whose null Start marks it as a list drag. Subclasses supply the container, recycler,
 * remove target and blur view and handle the drops. When the view model becomes busy, a blurred
 * snapshot of the window fades in.
 */
using System;
using System.Collections.Specialized;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.Animations;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Droid.Extensions;
using Teltetec.DroidHelpers.Controls;
using Teltetec.DroidHelpers.Extensions;
using Raldalia.Core.Domain.SoundspaceSelection;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;
using Raldalia.Application.ViewModels;
using Raldalia.Application.ViewModels.SoundSettings;
using Raldalia.Droid.Controls;
using Raldalia.Droid.Converters;
using Raldalia.Droid.Views.Base;

namespace Raldalia.Droid.Views.SoundSettings
{
    public abstract class GroupSpeakersBaseView<T> : RaldaliaView<T>
        where T : ViewModelBase
    {
        private LinearLayoutManager _devicesLayoutManager;

        public GroupSpeakersBaseView(int layoutId) : base(layoutId)
        {
        }

        protected abstract ViewGroup DevicesContainer { get; }
        protected abstract MvxRecyclerView DevicesRecycler { get; }
        protected abstract DropTarget RemoveTarget { get; }
        protected abstract BlurringView BlurBackground { get; }

        /// <summary>
        /// Maps a device image to the drawable used as its drag shadow; any image without its own
        /// case falls back to the generic device drawable.
        /// </summary>
        protected static int GetDeviceDragImageResourceId(AudioDeviceImage image)
        {
            switch (image)
            {
                case AudioDeviceImage.RaldaliaMusic1:
                    return Resource.Drawable.device_radius_002;
                case AudioDeviceImage.RaldaliaMusic3:
                    return Resource.Drawable.device_radius_004;
                case AudioDeviceImage.RaldaliaMusic5:
                    return Resource.Drawable.device_radius_006;
                case AudioDeviceImage.RaldaliaMusic7:
                    return Resource.Drawable.device_radius_008;
                default:
                    return Resource.Drawable.device_generic;
            }
        }

        protected override void OnContentSet()
        {
            base.OnContentSet();

            _devicesLayoutManager = new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false);
            DevicesRecycler.SetItemAnimator(null);
            DevicesRecycler.SetLayoutManager(_devicesLayoutManager);
            // The adapter uses the activity's binding context as its parent; the cast expects it
            // to be an Android MvvmCross binding context.
            DevicesRecycler.Adapter = new DevicesRecyclerAdapter((IMvxAndroidBindingContext)BindingContext);

            RemoveTarget.CurrentState = DropTarget.State.Available;
        }

        /// <summary>
        /// Does nothing here; a subclass that subscribes to a device collection can override it to
        /// react to changes.
        /// </summary>
        protected virtual void OnConnectedDevicesChanged(object sender, NotifyCollectionChangedEventArgs e) { }

        protected override void OnViewModelPropertyChangeFired(string propertyName)
        {
            // Reacts only when IsBusy changes to true; nothing in this method hides the blur again
            // when it returns to false.
            if (propertyName == "IsBusy" && ViewModel.IsBusy)
            {
                BlurBackground.SetOverlayColor(new Color(0, 0, 0, 51));
                // The blur source is a snapshot of the window's whole root view, taken at the
                // moment the busy state begins.
                BlurBackground.SetSourceBitmap(Window.DecorView.RootView.Snapshot(0.1f, Bitmap.Config.Argb8888));
                BlurBackground.Animate().Alpha(1f).SetInterpolator(new DecelerateInterpolator()).SetDuration(250);
            }
        }

        /// <summary>
        /// Messenger payload carrying the raw DragEvent of a list drag; each holder publishes one
        /// on drag Started and on Ended.
        /// </summary>
        protected class DeviceDragMessage : MvxMessage
        {
            public DeviceDragMessage(object sender, DragEvent e)
                : base(sender)
            {
                Event = e;
            }

            public DragEvent Event { get; private set; }
        }

        protected class DevicesRecyclerAdapter : MvxRecyclerAdapter
        {
            private readonly IMvxMessenger _messenger;

            public DevicesRecyclerAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
            {
                _messenger = Mvx.Resolve<IMvxMessenger>();
            }

            public override Android.Support.V7.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var childBindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
                var view = childBindingContext.BindingInflate(Resource.Layout.DeviceIcon, parent, false);
                var holder = new DevicesRecyclerViewHolder(view, childBindingContext, _messenger);
                // Each item is a third of the screen width, so three fit across: on a
                // 1080-pixel-wide display each item is 360 pixels wide. The height stays as
                // inflated.
                view.LayoutParameters = new ViewGroup.LayoutParams(parent.Context.Resources.DisplayMetrics.WidthPixels / 3, view.LayoutParameters.Height);
                return holder;
            }
        }

        protected class DevicesRecyclerViewHolder : MvxRecyclerViewHolder
        {
            private readonly View _deviceIcon;
            private readonly View _draggingImage;
            private readonly IMvxMessenger _messenger;

            private float _downX;
            private float _downY;
            /// <summary>
            /// True means no decision is pending: a Down sets it false, and the Move that starts a
            /// drag sets it back.
            /// </summary>
            private bool _handled = true;

            public DevicesRecyclerViewHolder(View itemView, IMvxAndroidBindingContext context, IMvxMessenger messenger)
                : base(itemView, context)
            {
                _deviceIcon = ItemView.FindViewById<View>(Resource.Id.icon);
                _draggingImage = ItemView.FindViewById<View>(Resource.Id.draggingImage);
                _messenger = messenger;
                AttachDragEvents();
            }

            public override void OnViewRecycled()
            {
                base.OnViewRecycled();

                // A recycled holder may have been hidden for a drag, so the icon is shown and the
                // dragging image hidden before reuse.
                _deviceIcon.Visibility = ViewStates.Visible;
                _draggingImage.Visibility = ViewStates.Invisible;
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
                _deviceIcon.Touch += DeviceIconTouch;
                _deviceIcon.Drag += DeviceIconDrag;
            }

            private void DetachDragEvents()
            {
                _deviceIcon.Touch -= DeviceIconTouch;
                _deviceIcon.Drag -= DeviceIconDrag;
            }

            private void DeviceIconTouch(object sender, View.TouchEventArgs e)
            {
                if (e.Event.Action == MotionEventActions.Down)
                {
                    _handled = false;
                    _downX = e.Event.RawX;
                    _downY = e.Event.RawY;
                    e.Handled = true;
                }
                else if (e.Event.Action == MotionEventActions.Move)
                {
                    var view = sender as View;
                    if (!_handled)
                    {
                        var viewPosition = new int[2];
                        view.GetLocationInWindow(viewPosition);

                        var diffX = e.Event.RawX - _downX;
                        var diffY = e.Event.RawY - _downY;

                        // While undecided, a move under 2 px on both axes is swallowed. A move at
                        // least as horizontal as vertical is left unhandled so the list can
                        // scroll, and the decision stays open. From a Down at (100, 200), a move
                        // to (101, 201) is swallowed, (110, 203) is passed on, and (102, 210)
                        // starts a drag.
                        if (Math.Abs(diffX) < 2 && Math.Abs(diffY) < 2)
                        {
                            e.Handled = true;
                            return;
                        }
                        else if (Math.Abs(diffX) >= Math.Abs(diffY))
                        {
                            e.Handled = false;
                            return;
                        }
                    }

                    _handled = true;

                    var device = (CandidateDevice)DataContext;

                    // A null Start marks a drag from the list; DeviceIconDrag accepts only these,
                    // and StereoPairView's container handler ignores them.
                    var data = new DragData(device.DeviceId, null);
                    var shadow = new ImageDragShadowBuilder(
                        Android.App.Application.Context,
                        GetDeviceDragImageResourceId(device.DeviceImage),
                        e.Event.GetX(),
                        e.Event.GetY());

                    // View.StartDragAndDrop exists from API level 24; older versions use StartDrag
                    // with the same arguments.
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

            private void DeviceIconDrag(object sender, View.DragEventArgs e)
            {
                // Android delivers drag events to every view with a drag listener, so each holder
                // runs this for any drag; the null-Start check limits it to list drags.
                var data = e.Event.LocalState as DragData;
                if (data.Start != null) return;

                switch (e.Event.Action)
                {
                    case DragAction.Started:
                        // On Started each holder publishes the event and swaps its icon for the
                        // dragging image; Ended reverses the swap.
                        _messenger.Publish(new DeviceDragMessage(this, e.Event));
                        _deviceIcon.Visibility = ViewStates.Invisible;
                        _draggingImage.Visibility = ViewStates.Visible;
                        // Returning true on Started is what makes Android keep sending this view
                        // the later events of the same drag, including Ended.
                        e.Handled = true;
                        break;

                    case DragAction.Ended:
                        _messenger.Publish(new DeviceDragMessage(this, e.Event));
                        _deviceIcon.Visibility = ViewStates.Visible;
                        _draggingImage.Visibility = ViewStates.Invisible;
                        e.Handled = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Drag payload passed as the drag's local state, which Android requires to be a Java
        /// object. Start is null for a list drag, or a lowercase channel name such as left or right
        /// when StereoPairView drags from a slot.
        /// </summary>
        protected class DragData : Java.Lang.Object
        {
            public DragData(string deviceId, string start)
            {
                DeviceId = deviceId;
                Start = start;
            }

            public string DeviceId { get; private set; }

            public string Start { get; private set; }
        }

        protected class ImageDragShadowBuilder : View.DragShadowBuilder
        {
            private Drawable _shadow;
            private int? _touchPointX;
            private int? _touchPointY;

            public ImageDragShadowBuilder(Context context, int drawableId, float x = -1f, float y = -1f)
            {
                _shadow = ContextCompat.GetDrawable(context, drawableId);
                _shadow.Bounds = new Rect(0, 0, _shadow.MinimumWidth, _shadow.MinimumHeight);
                // The touch point is kept only when both coordinates are positive, so the defaults
                // of -1 or any zero leave it unset.
                if (x > 0 && y > 0)
                {
                    _touchPointX = (int)x;
                    _touchPointY = (int)y;
                }
            }

            public override void OnDrawShadow(Canvas canvas)
            {
                _shadow.Draw(canvas);
            }

            public override void OnProvideShadowMetrics(Point outShadowSize, Point outShadowTouchPoint)
            {
                outShadowSize.X = _shadow.MinimumWidth;
                outShadowSize.Y = _shadow.MinimumHeight;
                // Without a touch point, the finger sits at three quarters of the width and
                // height; a 200 by 200 drawable gives (150, 150).
                outShadowTouchPoint.X = _touchPointX ?? (int)(outShadowSize.X * .75);
                outShadowTouchPoint.Y = _touchPointY ?? (int)(outShadowSize.Y * .75);
            }
        }
    }
}
