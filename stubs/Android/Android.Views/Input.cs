// Plain stand-in for Android's input events (touch, key, drag), gesture detection, IME actions and view animations (the Android host cannot run here).
using System;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
    /// <summary>A touch event (one pointer).</summary>
    public class MotionEvent : Java.Lang.Object
    {
        private float _x, _y;

        private MotionEvent(MotionEventActions action, float x, float y, float rawX, float rawY, long downTime, long eventTime)
        {
            Action = action; _x = x; _y = y; RawX = rawX; RawY = rawY; DownTime = downTime; EventTime = eventTime;
        }

        /// <summary>Creates an event at window position (x, y).</summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) =>
            new MotionEvent(action, x, y, x, y, downTime, eventTime);

        /// <summary>The action.</summary>
        public MotionEventActions Action { get; }
        /// <summary>The action without pointer bits.</summary>
        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
        /// <summary>Screen X.</summary>
        public float RawX { get; }
        /// <summary>Screen Y.</summary>
        public float RawY { get; }
        /// <summary>When the gesture started (ms).</summary>
        public long DownTime { get; }
        /// <summary>When this event happened (ms).</summary>
        public long EventTime { get; }
        /// <summary>Number of pointers.</summary>
        public int PointerCount => 1;
        /// <summary>X in the receiving view.</summary>
        public float GetX() => _x;
        /// <summary>Y in the receiving view.</summary>
        public float GetY() => _y;
        /// <summary>X of a pointer.</summary>
        public float GetX(int pointerIndex) => _x;
        /// <summary>Y of a pointer.</summary>
        public float GetY(int pointerIndex) => _y;
        /// <summary>Id of a pointer.</summary>
        public int GetPointerId(int pointerIndex) => pointerIndex == 0 ? 0 : -1;
        /// <summary>Index of a pointer id (-1 when absent).</summary>
        public int FindPointerIndex(int pointerId) => pointerId == 0 ? 0 : -1;
        /// <summary>Moves the event.</summary>
        public void OffsetLocation(float deltaX, float deltaY) { _x += deltaX; _y += deltaY; }
        internal MotionEvent At(float x, float y) => new MotionEvent(Action, x, y, RawX, RawY, DownTime, EventTime);
    }

    /// <summary>Touch actions.</summary>
    [Flags]
    public enum MotionEventActions
    {
        Down = 0, Up = 1, Move = 2, Cancel = 3, PointerUp = 6, Mask = 0xff, PointerIndexMask = 0xff00, PointerIndexShift = 8
    }

    /// <summary>A key event.</summary>
    public class KeyEvent : Java.Lang.Object
    {
        /// <summary>Creates the event.</summary>
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        /// <summary>Down or up.</summary>
        public KeyEventActions Action { get; }
        /// <summary>The key.</summary>
        public Keycode KeyCode { get; }
    }

    /// <summary>Key actions.</summary>
    public enum KeyEventActions
    {
        Down = 0, Up = 1
    }

    /// <summary>Key codes.</summary>
    public enum Keycode
    {
        Back = 4, Tab = 61, Enter = 66, Del = 67
    }

    /// <summary>A drag-and-drop event.</summary>
    public class DragEvent : Java.Lang.Object
    {
        /// <summary>Creates the event.</summary>
        public DragEvent(DragAction action, Java.Lang.Object localState) { Action = action; LocalState = localState; }
        /// <summary>The step.</summary>
        public DragAction Action { get; }
        /// <summary>The object given to StartDragAndDrop.</summary>
        public Java.Lang.Object LocalState { get; }
        /// <summary>For Ended: whether a drop was accepted.</summary>
        public bool Result { get; internal set; }
    }

    /// <summary>Drag steps.</summary>
    public enum DragAction
    {
        Started = 1, Location = 2, Drop = 3, Ended = 4, Entered = 5, Exited = 6
    }

    /// <summary>Detects gestures from touches.</summary>
    public class GestureDetector : Java.Lang.Object
    {
        /// <summary>Receives gestures.</summary>
        public interface IOnGestureListener : IJavaObject
        {
            /// <summary>Finger down.</summary>
            bool OnDown(MotionEvent e);
            /// <summary>A fling.</summary>
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
            /// <summary>A single tap.</summary>
            bool OnSingleTapUp(MotionEvent e);
        }

        /// <summary>Receives double taps.</summary>
        public interface IOnDoubleTapListener : IJavaObject
        {
            /// <summary>A double tap.</summary>
            bool OnDoubleTap(MotionEvent e);
        }

        /// <summary>A listener ignoring every gesture, to override selectively.</summary>
        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener, IOnDoubleTapListener
        {
            /// <inheritdoc/>
            public virtual bool OnDown(MotionEvent e) => false;
            /// <inheritdoc/>
            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
            /// <inheritdoc/>
            public virtual bool OnSingleTapUp(MotionEvent e) => false;
            /// <inheritdoc/>
            public virtual bool OnDoubleTap(MotionEvent e) => false;
        }
    }
}

namespace Android.Views.InputMethods
{
    /// <summary>Editor (IME) actions.</summary>
    public enum ImeAction
    {
        ImeNull = 0, Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6
    }
}

namespace Android.Views.Animations
{
    /// <summary>Maps animation time to progress.</summary>
    public interface IInterpolator : Android.Animation.ITimeInterpolator { }

    /// <summary>Starts fast and slows down.</summary>
    public class DecelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        /// <inheritdoc/>
        public float GetInterpolation(float input) => 1 - (1 - input) * (1 - input);
    }

    /// <summary>Overshoots the end, then settles.</summary>
    public class OvershootInterpolator : Java.Lang.Object, IInterpolator
    {
        /// <inheritdoc/>
        public float GetInterpolation(float t) { t -= 1; return t * t * (3 * t + 2) + 1; }
    }

    /// <summary>Bounces at the end.</summary>
    public class BounceInterpolator : Java.Lang.Object, IInterpolator
    {
        /// <inheritdoc/>
        public float GetInterpolation(float t)
        {
            t *= 1.1226f;
            float Bounce(float x) => x * x * 8f;
            return t < 0.3535f ? Bounce(t) : t < 0.7408f ? Bounce(t - 0.54719f) + 0.7f : t < 0.9644f ? Bounce(t - 0.8526f) + 0.9f : Bounce(t - 1.0435f) + 0.95f;
        }
    }

    /// <summary>How animation pivots are given.</summary>
    public enum Dimension
    {
        Absolute = 0, RelativeToSelf = 1, RelativeToParent = 2
    }

    /// <summary>A view animation; it completes at once when started (AnimationStart and AnimationEnd are raised).</summary>
    public abstract class Animation : Java.Lang.Object
    {
        /// <summary>The interpolator.</summary>
        public IInterpolator Interpolator { get; set; }
        /// <summary>Duration in ms.</summary>
        public long Duration { get; set; }
        /// <summary>Whether the end state stays applied.</summary>
        public bool FillAfter { get; set; }
        /// <summary>Raised when started.</summary>
        public event EventHandler AnimationStart;
        /// <summary>Raised when finished.</summary>
        public event EventHandler AnimationEnd;
        /// <summary>Prepares for the sizes involved.</summary>
        public virtual void Initialize(int width, int height, int parentWidth, int parentHeight) { }
        internal void Run(View view)
        {
            AnimationStart?.Invoke(this, EventArgs.Empty);
            if (FillAfter)
            {
                ApplyEnd(view);
            }
            AnimationEnd?.Invoke(this, EventArgs.Empty);
        }
        internal virtual void ApplyEnd(View view) { }
    }

    /// <summary>Runs animations together.</summary>
    public class AnimationSet : Animation
    {
        private readonly System.Collections.Generic.List<Animation> _animations = new System.Collections.Generic.List<Animation>();
        /// <summary>A set; shareInterpolator gives its interpolator to all children.</summary>
        public AnimationSet(bool shareInterpolator) { }
        /// <summary>Adds an animation.</summary>
        public void AddAnimation(Animation a) => _animations.Add(a);
        internal override void ApplyEnd(View view) => _animations.ForEach(a => a.ApplyEnd(view));
    }

    /// <summary>Scales a view.</summary>
    public class ScaleAnimation : Animation
    {
        private readonly float _toX, _toY;
        /// <summary>A scale animation around a pivot.</summary>
        public ScaleAnimation(float fromX, float toX, float fromY, float toY, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) { _toX = toX; _toY = toY; }
        internal override void ApplyEnd(View view) { view.ScaleX = _toX; view.ScaleY = _toY; }
    }

    /// <summary>An animation loaded from an anim resource (its XML is not read; it completes at once).</summary>
    internal sealed class ResourceAnimation : Animation { }

    /// <summary>Loads animations.</summary>
    public static class AnimationUtils
    {
        /// <summary>Loads an animation resource; throws Resources.NotFoundException for an unknown id.</summary>
        public static Animation LoadAnimation(Context context, int id)
        {
            if (Android.Content.Res.ResourceTable.GetName(id).Name == null)
            {
                throw new Android.Content.Res.Resources.NotFoundException($"Animation resource ID #0x{id:x}");
            }
            return new ResourceAnimation();
        }
    }
}
