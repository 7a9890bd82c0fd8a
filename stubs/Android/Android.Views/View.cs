// Plain stand-in for Android's Android.Views.View (state, events, a simple layout pass) (the Android host cannot run here).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
    /// <summary>A view: keeps its state, raises its events and takes part in the host's layout pass.</summary>
    public class View : Java.Lang.Object
    {
        /// <summary>Namespace of the android: layout attributes.</summary>
        public const string AndroidNamespace = "http://schemas.android.com/apk/res/android";
        private static (Java.Lang.Object LocalState, List<View> Listeners) _drag;
        private ViewStates _visibility;
        private ViewTreeObserver _observer;
        private IOnTouchListener _touchListener;
        internal int _left, _top, _right, _bottom, _measuredWidth, _measuredHeight;
        internal Rect _decorInsets;

        /// <summary>A view made in code.</summary>
        public View(Context context) { Context = context ?? Android.App.Application.Context; }
        /// <summary>A view inflated from a layout element.</summary>
        public View(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        /// <summary>A view inflated from a layout element with a default style; reads the standard android: attributes.</summary>
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context)
        {
            Attributes = attrs;
            if (attrs == null)
            {
                return;
            }
            var res = Context.Resources;
            Id = LayoutInflater.IdOf(attrs.GetAttributeValue(AndroidNamespace, "id"));
            string Attr(string name) => res.Resolve(attrs.GetAttributeValue(AndroidNamespace, name));
            int Dim(string name, int def) => Attr(name) is string v ? (int)Math.Round(res.ParseDimension(v)) : def;
            _visibility = Attr("visibility") == "gone" ? ViewStates.Gone : Attr("visibility") == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            Enabled = Attr("enabled") != "false";
            Clickable = Attr("clickable") == "true";
            FocusableInTouchMode = Attr("focusableInTouchMode") == "true";
            FitsSystemWindows = Attr("fitsSystemWindows") == "true";
            Alpha = Attr("alpha") is string alpha ? float.Parse(alpha, System.Globalization.CultureInfo.InvariantCulture) : 1f;
            Tag = Attr("tag") is string tag ? new Java.Lang.String(tag) : null;
            int padding = Dim("padding", 0);
            SetPadding(Dim("paddingLeft", Dim("paddingStart", padding)), Dim("paddingTop", padding), Dim("paddingRight", Dim("paddingEnd", padding)), Dim("paddingBottom", padding));
            string background = attrs.GetAttributeValue(AndroidNamespace, "background");
            if (background != null)
            {
                Background = background.StartsWith("#", StringComparison.Ordinal) ? new ColorDrawable(Resources.ParseColor(background)) : Resources.GetDrawable(LayoutInflater.ResourceIdOf(background));
            }
        }

        /// <summary>Wraps a Java peer (none here).</summary>
        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { Context = Android.App.Application.Context; }

        /// <summary>The view's context.</summary>
        public Context Context { get; }
        /// <summary>The layout attributes the view was inflated with (null when made in code).</summary>
        public IAttributeSet Attributes { get; }
        /// <summary>The resources.</summary>
        public Resources Resources => Context.Resources;
        /// <summary>The view id (0 = none).</summary>
        public int Id { get; set; }
        /// <summary>Any object attached to the view.</summary>
        public Java.Lang.Object Tag { get; set; }
        /// <summary>Visibility; changing it lays the window out again.</summary>
        public virtual ViewStates Visibility { get => _visibility; set { _visibility = value; RequestLayout(); } }
        /// <summary>Whether the view takes input.</summary>
        public virtual bool Enabled { get; set; } = true;
        /// <summary>Selection state.</summary>
        public virtual bool Selected { get; set; }
        /// <summary>Whether touches click it.</summary>
        public bool Clickable { get; set; }
        /// <summary>Whether it can take focus in touch mode.</summary>
        public bool FocusableInTouchMode { get; set; }
        /// <summary>Opacity 0..1.</summary>
        public float Alpha { get; set; } = 1f;
        /// <summary>Horizontal offset from the laid-out position.</summary>
        public float TranslationX { get; set; }
        /// <summary>Vertical offset from the laid-out position.</summary>
        public float TranslationY { get; set; }
        /// <summary>Horizontal scale.</summary>
        public float ScaleX { get; set; } = 1f;
        /// <summary>Vertical scale.</summary>
        public float ScaleY { get; set; } = 1f;
        /// <summary>The background.</summary>
        public Drawable Background { get; set; }
        /// <summary>Layout parameters given by or for the parent.</summary>
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        /// <summary>The parent (null when detached).</summary>
        public IViewParent Parent { get; internal set; }
        /// <summary>The topmost ancestor.</summary>
        public View RootView { get { var v = this; while (v.Parent is View p) { v = p; } return v; } }
        /// <summary>Whether the view is in an activity window.</summary>
        public bool IsAttachedToWindow { get; private set; }
        /// <summary>Whether system-window insets are applied.</summary>
        public bool FitsSystemWindows { get; private set; }
        /// <summary>System UI flags (on the decor view).</summary>
        public StatusBarVisibility SystemUiVisibility { get; set; }
        /// <summary>The layer type.</summary>
        public LayerType LayerType { get; private set; }
        /// <summary>The running view animation, if any.</summary>
        public Android.Views.Animations.Animation Animation { get; private set; }
        /// <summary>Padding.</summary>
        public int PaddingLeft { get; private set; }
        /// <summary>Padding.</summary>
        public int PaddingTop { get; private set; }
        /// <summary>Padding.</summary>
        public int PaddingRight { get; private set; }
        /// <summary>Padding.</summary>
        public int PaddingBottom { get; private set; }
        /// <summary>Scroll offset.</summary>
        public int ScrollX { get; private set; }
        /// <summary>Scroll offset.</summary>
        public int ScrollY { get; private set; }
        /// <summary>Laid-out position in the parent.</summary>
        public int Left => _left;
        /// <summary>Laid-out position in the parent.</summary>
        public int Top => _top;
        /// <summary>Laid-out width.</summary>
        public int Width => _right - _left;
        /// <summary>Laid-out height.</summary>
        public int Height => _bottom - _top;
        /// <summary>Measured width.</summary>
        public int MeasuredWidth => _measuredWidth;
        /// <summary>Measured height.</summary>
        public int MeasuredHeight => _measuredHeight;
        /// <summary>Whether this view has focus.</summary>
        public bool IsFocused => FindDecor()?.Focused == this;
        /// <summary>The window's tree observer.</summary>
        public ViewTreeObserver ViewTreeObserver => RootView == this ? _observer ?? (_observer = new ViewTreeObserver()) : RootView.ViewTreeObserver;

        /// <summary>Raised by PerformClick.</summary>
        public event EventHandler Click;
        /// <summary>Raised by PerformLongClick.</summary>
        public event EventHandler<LongClickEventArgs> LongClick;
        /// <summary>Raised for touch events dispatched to the view.</summary>
        public event EventHandler<TouchEventArgs> Touch;
        /// <summary>Raised for drag-and-drop events.</summary>
        public event EventHandler<DragEventArgs> Drag;
        /// <summary>Raised when the layout pass changes the view's bounds.</summary>
        public event EventHandler<LayoutChangeEventArgs> LayoutChange;
        /// <summary>Raised when focus is gained or lost.</summary>
        public event EventHandler<FocusChangeEventArgs> FocusChange;
        /// <summary>Raised for key events dispatched to the view.</summary>
        public event EventHandler<KeyEventArgs> KeyPress;

        /// <summary>Finds a view by id in this subtree, depth first; null when absent.</summary>
        public View FindViewById(int id) => id == 0 ? null : FindById(id);
        /// <summary>Finds a view by id in this subtree, depth first, cast to T; null when absent.</summary>
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        internal virtual View FindById(int id) => Id == id ? this : null;

        /// <summary>Sets the padding.</summary>
        public void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }
        /// <summary>Sets whether system-window insets are applied.</summary>
        public void SetFitsSystemWindows(bool fit) => FitsSystemWindows = fit;
        /// <summary>Sets a colour background.</summary>
        public virtual void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        /// <summary>Sets a background resource (0 clears it).</summary>
        public void SetBackgroundResource(int resid) => Background = resid == 0 ? null : Resources.GetDrawable(resid);
        /// <summary>Sets the layer type.</summary>
        public virtual void SetLayerType(LayerType layerType, Paint paint) => LayerType = layerType;
        /// <summary>Sets a listener that sees touches before the view.</summary>
        public void SetOnTouchListener(IOnTouchListener listener) => _touchListener = listener;
        /// <summary>Scrolls the content.</summary>
        public virtual void ScrollTo(int x, int y) { ScrollX = x; ScrollY = y; }

        /// <summary>Asks for a new layout pass of the window (run on the UI loop).</summary>
        public void RequestLayout() => FindDecor()?.ScheduleLayout();
        /// <summary>Asks for the view to be drawn again (on the next layout pass).</summary>
        public void Invalidate() => FindDecor()?.ScheduleLayout();
        /// <summary>Invalidates after a delay.</summary>
        public void PostInvalidateDelayed(long delayMilliseconds) => Looper.MainLooper.Post(Invalidate, delayMilliseconds);
        /// <summary>Runs an action on the UI loop.</summary>
        public bool Post(Action action) { Looper.MainLooper.Post(action); return true; }
        /// <summary>Runs an action on the UI loop after a delay.</summary>
        public bool PostDelayed(Action action, long delayMillis) { Looper.MainLooper.Post(action, delayMillis); return true; }
        /// <summary>Animates properties (values are applied at once).</summary>
        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);
        /// <summary>Starts a view animation (it completes at once).</summary>
        public void StartAnimation(Android.Views.Animations.Animation animation) { Animation = animation; animation.Run(this); }
        /// <summary>Stops the view animation.</summary>
        public void ClearAnimation() => Animation = null;

        /// <summary>Left edge plus translation.</summary>
        public float GetX() => _left + TranslationX;
        /// <summary>Top edge plus translation.</summary>
        public float GetY() => _top + TranslationY;

        /// <summary>The view's top-left corner in window coordinates.</summary>
        public void GetLocationInWindow(int[] location)
        {
            float x = 0, y = 0;
            for (View v = this; v != null; v = v.Parent as View)
            {
                x += v.GetX() - (v == this ? 0 : v.ScrollX);
                y += v.GetY() - (v == this ? 0 : v.ScrollY);
            }
            location[0] = (int)x;
            location[1] = (int)y;
        }

        /// <summary>The view's top-left corner on screen (the window fills the screen).</summary>
        public void GetLocationOnScreen(int[] location) => GetLocationInWindow(location);

        /// <summary>The visible part of the window: the screen, less the soft keyboard when it is shown.</summary>
        public void GetWindowVisibleDisplayFrame(Rect outRect)
        {
            var metrics = Resources.DisplayMetrics;
            outRect.Set(0, 0, metrics.WidthPixels, metrics.HeightPixels - (Android.App.AndroidHost.KeyboardShown ? metrics.HeightPixels * 2 / 5 : 0));
        }

        /// <summary>Raises Click when enabled and someone listens; returns whether it was handled.</summary>
        public virtual bool PerformClick()
        {
            if (!Enabled || Click == null)
            {
                return false;
            }
            Click(this, EventArgs.Empty);
            return true;
        }

        /// <summary>Raises LongClick; returns whether it was handled.</summary>
        public bool PerformLongClick()
        {
            if (!Enabled || LongClick == null)
            {
                return false;
            }
            var args = new LongClickEventArgs(true);
            LongClick(this, args);
            return args.Handled;
        }

        /// <summary>Gives the view focus.</summary>
        public bool RequestFocus() => RequestFocus(FocusSearchDirection.Down);

        /// <summary>Gives the view focus (direction ignored); returns whether it took it.</summary>
        public bool RequestFocus(FocusSearchDirection direction)
        {
            var decor = FindDecor();
            if (decor == null || Visibility != ViewStates.Visible)
            {
                return false;
            }
            var old = decor.Focused;
            if (old != this)
            {
                decor.Focused = this;
                old?.FocusChange?.Invoke(old, new FocusChangeEventArgs(false));
                FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            }
            return true;
        }

        /// <summary>Drops focus.</summary>
        public void ClearFocus()
        {
            var decor = FindDecor();
            if (decor?.Focused == this)
            {
                decor.Focused = null;
                FocusChange?.Invoke(this, new FocusChangeEventArgs(false));
            }
        }

        /// <summary>Dispatches a touch: the touch listener and Touch handlers first, else OnTouchEvent.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (_touchListener != null && Enabled && _touchListener.OnTouch(this, e))
            {
                return true;
            }
            if (Touch != null && Enabled)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled)
                {
                    return true;
                }
            }
            return OnTouchEvent(e);
        }

        /// <summary>Handles a touch: an Up on a clickable (or click-listened) view clicks it.</summary>
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            bool clickable = Clickable || Click != null;
            if (clickable && e.Action == MotionEventActions.Up)
            {
                PerformClick();
            }
            return clickable;
        }

        /// <summary>Dispatches a key event to KeyPress handlers; returns whether it was handled.</summary>
        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            if (KeyPress == null)
            {
                return false;
            }
            var args = new KeyEventArgs(true, e.KeyCode, e);
            KeyPress(this, args);
            return args.Handled;
        }

        /// <summary>Starts drag and drop (pre-N name).</summary>
        public bool StartDrag(ClipData data, DragShadowBuilder shadowBuilder, Java.Lang.Object localState, int flags) => StartDragAndDrop(data, shadowBuilder, localState, flags);

        /// <summary>Starts drag and drop: every view of the window with Drag handlers gets Started; those that handle it get the later events (see <see cref="DropOn"/>).</summary>
        public bool StartDragAndDrop(ClipData data, DragShadowBuilder shadowBuilder, Java.Lang.Object localState, int flags)
        {
            shadowBuilder?.OnProvideShadowMetrics(new Point(), new Point());
            var listeners = new List<View>();
            _drag = (localState, listeners);
            foreach (var view in RootView.Descendants().Where(v => v.Drag != null))
            {
                if (view.DispatchDragEvent(new DragEvent(DragAction.Started, localState)))
                {
                    listeners.Add(view);
                }
            }
            return true;
        }

        /// <summary>Host side of drag and drop: ends the current drag by dropping on the target (Entered, Drop, Exited) or nowhere (null), then Ended to all; only views still attached get them.</summary>
        public static bool DropOn(View target)
        {
            var (state, listeners) = _drag;
            _drag = (null, null);
            if (listeners == null)
            {
                return false;
            }
            bool dropped = false;
            if (target != null && listeners.Contains(target))
            {
                target.DispatchDragEvent(new DragEvent(DragAction.Entered, state));
                dropped = target.DispatchDragEvent(new DragEvent(DragAction.Drop, state));
                // As on Android, drag events go only to attached views: a list row the drop recycled gets no more.
                if (target.IsAttachedToWindow)
                {
                    target.DispatchDragEvent(new DragEvent(DragAction.Exited, state));
                }
            }
            listeners.Where(v => v.IsAttachedToWindow).ToList().ForEach(v => v.DispatchDragEvent(new DragEvent(DragAction.Ended, state) { Result = dropped }));
            return dropped;
        }

        /// <summary>Raises Drag; returns whether it was handled.</summary>
        public bool DispatchDragEvent(DragEvent e)
        {
            if (Drag == null)
            {
                return false;
            }
            var args = new DragEventArgs(true, e);
            Drag(this, args);
            return args.Handled;
        }

        /// <summary>Draws the background, then OnDraw, then the children.</summary>
        public virtual void Draw(Canvas canvas)
        {
            Background?.Draw(canvas);
            OnDraw(canvas);
            DispatchDraw(canvas);
        }

        /// <summary>Draws the view's content.</summary>
        protected virtual void OnDraw(Canvas canvas) { }
        /// <summary>Draws the children.</summary>
        protected virtual void DispatchDraw(Canvas canvas) { }
        /// <summary>Called when the size changes in a layout pass.</summary>
        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }
        /// <summary>Called when the view enters a window.</summary>
        protected virtual void OnAttachedToWindow() { }
        /// <summary>Called when the view leaves a window.</summary>
        protected virtual void OnDetachedFromWindow() { }

        internal IEnumerable<View> Descendants()
        {
            yield return this;
            if (this is ViewGroup group)
            {
                foreach (var child in group.Children.ToList().SelectMany(c => c.Descendants()))
                {
                    yield return child;
                }
            }
        }

        internal DecorView FindDecor() => RootView as DecorView;

        internal void SetAttached(bool attached)
        {
            foreach (var view in Descendants().ToList())
            {
                if (view.IsAttachedToWindow != attached)
                {
                    view.IsAttachedToWindow = attached;
                    if (attached) { view.OnAttachedToWindow(); } else { view.OnDetachedFromWindow(); }
                }
            }
        }

        /// <summary>Measures the view for the available space: fixed sizes are kept, match-parent takes the space,
        /// wrap-content takes the width (text views: their text's) and, for leaves, 48dp of height (groups wrap their children).</summary>
        internal virtual void Measure(int availableWidth, int availableHeight)
        {
            var lp = LayoutParameters;
            _measuredWidth = lp == null || lp.Width == ViewGroup.LayoutParams.MatchParent ? availableWidth
                : lp.Width == ViewGroup.LayoutParams.WrapContent ? Math.Min(availableWidth, WrapWidth(availableWidth)) : lp.Width;
            _measuredHeight = lp == null || lp.Height == ViewGroup.LayoutParams.MatchParent ? availableHeight
                : lp.Height == ViewGroup.LayoutParams.WrapContent ? Math.Min(availableHeight, WrapHeight(_measuredWidth)) : lp.Height;
        }

        internal virtual int WrapHeight(int width) => (int)(48 * Resources.DisplayMetrics.Density);
        internal virtual int WrapWidth(int available) => available;

        internal void Layout(int left, int top, int right, int bottom)
        {
            int oldLeft = _left, oldTop = _top, oldRight = _right, oldBottom = _bottom;
            _left = left; _top = top; _right = right; _bottom = bottom;
            if (right - left != oldRight - oldLeft || bottom - top != oldBottom - oldTop)
            {
                OnSizeChanged(right - left, bottom - top, oldRight - oldLeft, oldBottom - oldTop);
            }
            (this as ViewGroup)?.LayoutChildren();
            if (left != oldLeft || top != oldTop || right != oldRight || bottom != oldBottom)
            {
                LayoutChange?.Invoke(this, new LayoutChangeEventArgs(this, left, top, right, bottom, oldLeft, oldTop, oldRight, oldBottom));
            }
        }

        /// <summary>Sees touches before the view.</summary>
        public interface IOnTouchListener : IJavaObject
        {
            /// <summary>Return true to consume the touch.</summary>
            bool OnTouch(View v, MotionEvent e);
        }

        /// <summary>Builds the drag shadow.</summary>
        public class DragShadowBuilder : Java.Lang.Object
        {
            /// <summary>A builder with no view.</summary>
            public DragShadowBuilder() { }
            /// <summary>Draws the shadow.</summary>
            public virtual void OnDrawShadow(Canvas canvas) { }
            /// <summary>Gives the shadow size and touch point.</summary>
            public virtual void OnProvideShadowMetrics(Point outShadowSize, Point outShadowTouchPoint) { }
        }

        /// <summary>Touch event data.</summary>
        public class TouchEventArgs : EventArgs
        {
            /// <summary>Creates the data.</summary>
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            /// <summary>The touch.</summary>
            public MotionEvent Event { get; }
            /// <summary>Whether the handler consumed it.</summary>
            public bool Handled { get; set; }
        }

        /// <summary>Long-click event data.</summary>
        public class LongClickEventArgs : EventArgs
        {
            /// <summary>Creates the data.</summary>
            public LongClickEventArgs(bool handled) { Handled = handled; }
            /// <summary>Whether the handler consumed it.</summary>
            public bool Handled { get; set; }
        }

        /// <summary>Drag event data.</summary>
        public class DragEventArgs : EventArgs
        {
            /// <summary>Creates the data.</summary>
            public DragEventArgs(bool handled, DragEvent e) { Handled = handled; Event = e; }
            /// <summary>The drag event.</summary>
            public DragEvent Event { get; }
            /// <summary>Whether the handler wants it (for Started: wants the later events).</summary>
            public bool Handled { get; set; }
        }

        /// <summary>Key event data.</summary>
        public class KeyEventArgs : EventArgs
        {
            /// <summary>Creates the data.</summary>
            public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; }
            /// <summary>The key event.</summary>
            public KeyEvent Event { get; }
            /// <summary>The key.</summary>
            public Keycode KeyCode { get; }
            /// <summary>Whether the handler consumed it.</summary>
            public bool Handled { get; set; }
        }

        /// <summary>Focus change data.</summary>
        public class FocusChangeEventArgs : EventArgs
        {
            /// <summary>Creates the data.</summary>
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            /// <summary>Whether the view now has focus.</summary>
            public bool HasFocus { get; }
        }

        /// <summary>Layout change data.</summary>
        public class LayoutChangeEventArgs : EventArgs
        {
            /// <summary>Creates the data.</summary>
            public LayoutChangeEventArgs(View v, int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom)
            {
                V = v; Left = left; Top = top; Right = right; Bottom = bottom; OldLeft = oldLeft; OldTop = oldTop; OldRight = oldRight; OldBottom = oldBottom;
            }
            /// <summary>The view.</summary>
            public View V { get; }
            /// <summary>New bounds.</summary>
            public int Left { get; }
            /// <summary>New bounds.</summary>
            public int Top { get; }
            /// <summary>New bounds.</summary>
            public int Right { get; }
            /// <summary>New bounds.</summary>
            public int Bottom { get; }
            /// <summary>Old bounds (0 before the first layout).</summary>
            public int OldLeft { get; }
            /// <summary>Old bounds.</summary>
            public int OldTop { get; }
            /// <summary>Old bounds.</summary>
            public int OldRight { get; }
            /// <summary>Old bounds.</summary>
            public int OldBottom { get; }
        }
    }

    /// <summary>A view's parent.</summary>
    public interface IViewParent : IJavaObject { }

    /// <summary>Visibility states.</summary>
    public enum ViewStates
    {
        Visible = 0, Invisible = 4, Gone = 8
    }

    /// <summary>System UI visibility flags.</summary>
    [Flags]
    public enum StatusBarVisibility
    {
        Visible = 0
    }

    /// <summary>System UI flags.</summary>
    [Flags]
    public enum SystemUiFlags
    {
        LayoutStable = 0x100, LayoutFullscreen = 0x400
    }

    /// <summary>Focus search directions.</summary>
    public enum FocusSearchDirection
    {
        Left = 17, Up = 33, Right = 66, Down = 130
    }

    /// <summary>View layer types.</summary>
    public enum LayerType
    {
        None = 0, Software = 1, Hardware = 2
    }

    /// <summary>Soft-input (keyboard) modes of a window.</summary>
    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0, AdjustResize = 0x10
    }
}
