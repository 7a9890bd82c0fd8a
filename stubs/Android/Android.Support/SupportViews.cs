// Plain stand-in for Android's support-v4 view/content helpers, ViewPager, Palette and the design widgets (the Android host cannot run here).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;

namespace Android.Support.V4.View
{
    /// <summary>Supplies the pages of a ViewPager.</summary>
    public abstract class PagerAdapter : Java.Lang.Object
    {
        internal ViewPager Pager { get; set; }
        /// <summary>Number of pages.</summary>
        public abstract int Count { get; }
        /// <summary>Makes the page at a position inside the container; returns its key object (a Fragment or a View).</summary>
        public abstract Java.Lang.Object InstantiateItem(ViewGroup container, int position);
        /// <summary>Rebuilds the pager's pages.</summary>
        public void NotifyDataSetChanged() => Pager?.Populate();
    }

    /// <summary>Shows one page at a time of a PagerAdapter; set CurrentItem to "swipe".</summary>
    public class ViewPager : ViewGroup
    {
        private readonly List<IOnPageChangeListener> _listeners = new List<IOnPageChangeListener>();
        private readonly List<Java.Lang.Object> _pages = new List<Java.Lang.Object>();
        private PagerAdapter _adapter;
        private int _current;

        /// <summary>Inflated from a layout.</summary>
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>The adapter; setting it makes every page.</summary>
        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter = value;
                if (value != null)
                {
                    value.Pager = this;
                }
                _current = 0;
                Populate();
            }
        }

        /// <summary>The page shown; setting it shows that page and raises OnPageSelected.</summary>
        public int CurrentItem { get => _current; set => SetCurrentItem(value, true); }

        /// <summary>Shows a page.</summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            item = Math.Clamp(item, 0, Math.Max(0, (_adapter?.Count ?? 1) - 1));
            bool changed = item != _current;
            _current = item;
            ShowCurrent();
            if (changed)
            {
                _listeners.ToList().ForEach(l => l.OnPageSelected(item));
            }
        }

        /// <summary>Adds a page listener.</summary>
        public void AddOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Add(listener);
        /// <summary>Removes a page listener.</summary>
        public void RemoveOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Remove(listener);

        internal void Populate()
        {
            _pages.Clear();
            for (int i = 0; i < (_adapter?.Count ?? 0); i++)
            {
                _pages.Add(_adapter.InstantiateItem(this, i));
            }
            ShowCurrent();
        }

        private void ShowCurrent()
        {
            for (int i = 0; i < _pages.Count; i++)
            {
                var view = _pages[i] is Android.Support.V4.App.Fragment f ? f.View : _pages[i] as Android.Views.View;
                if (view != null)
                {
                    view.Visibility = i == _current ? ViewStates.Visible : ViewStates.Gone;
                }
            }
        }

        /// <summary>Receives page changes.</summary>
        public interface IOnPageChangeListener : IJavaObject
        {
            /// <summary>While scrolling.</summary>
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            /// <summary>Scroll state changed.</summary>
            void OnPageScrollStateChanged(int state);
            /// <summary>A page was selected.</summary>
            void OnPageSelected(int position);
        }
    }

    /// <summary>View helpers.</summary>
    public static class ViewCompat
    {
        /// <summary>Animates a view (values apply at once).</summary>
        public static ViewPropertyAnimatorCompat Animate(Android.Views.View view) => new ViewPropertyAnimatorCompat(view, view.Animate());
        /// <summary>Sets the horizontal translation.</summary>
        public static void SetTranslationX(Android.Views.View view, float value) => view.TranslationX = value;
    }

    /// <summary>Compat wrapper of ViewPropertyAnimator.</summary>
    public class ViewPropertyAnimatorCompat : Java.Lang.Object
    {
        private readonly Android.Views.View _view;
        private readonly ViewPropertyAnimator _animator;
        private IViewPropertyAnimatorListener _listener;
        internal ViewPropertyAnimatorCompat(Android.Views.View view, ViewPropertyAnimator animator) { _view = view; _animator = animator; }
        /// <summary>Sets the horizontal translation.</summary>
        public ViewPropertyAnimatorCompat TranslationX(float value) { _animator.TranslationX(value); return this; }
        /// <summary>Sets the duration.</summary>
        public ViewPropertyAnimatorCompat SetDuration(long value) { _animator.SetDuration(value); return this; }
        /// <summary>Sets the interpolator.</summary>
        public ViewPropertyAnimatorCompat SetInterpolator(IInterpolator value) { _animator.SetInterpolator(value); return this; }
        /// <summary>Sets the listener told when the animation ends.</summary>
        public ViewPropertyAnimatorCompat SetListener(IViewPropertyAnimatorListener value) { _listener = value; return this; }
        /// <summary>Starts; the animation ends at once.</summary>
        public void Start() { _animator.Start(); _listener?.OnAnimationEnd(_view); }
    }

    /// <summary>Told when a view property animation ends.</summary>
    public interface IViewPropertyAnimatorListener : IJavaObject
    {
        /// <summary>The animation of a view ended.</summary>
        void OnAnimationEnd(Android.Views.View view);
    }

    /// <summary>Turns touches into gestures for a listener: down, single tap, double tap (within 300 ms), fling.</summary>
    public class GestureDetectorCompat : Java.Lang.Object
    {
        private readonly GestureDetector.IOnGestureListener _listener;
        private MotionEvent _down;
        private long _lastTapTime = -1000;

        /// <summary>A detector reporting to a listener.</summary>
        public GestureDetectorCompat(Context context, GestureDetector.IOnGestureListener listener) { _listener = listener; }

        /// <summary>Feeds a touch; returns what the listener returned.</summary>
        public bool OnTouchEvent(MotionEvent e)
        {
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    _down = e;
                    return _listener.OnDown(e);
                case MotionEventActions.Up when _down != null:
                    float dx = e.RawX - _down.RawX, dy = e.RawY - _down.RawY;
                    long dt = Math.Max(1, e.EventTime - _down.EventTime);
                    var down = _down;
                    _down = null;
                    if (Math.Abs(dx) < 24 && Math.Abs(dy) < 24)
                    {
                        bool doubleTap = e.EventTime - _lastTapTime < 300 && _listener is GestureDetector.IOnDoubleTapListener;
                        _lastTapTime = doubleTap ? -1000 : e.EventTime;
                        return doubleTap ? ((GestureDetector.IOnDoubleTapListener)_listener).OnDoubleTap(e) : _listener.OnSingleTapUp(e);
                    }
                    return _listener.OnFling(down, e, dx * 1000 / dt, dy * 1000 / dt);
                default:
                    return false;
            }
        }
    }
}

namespace Android.Support.V4.Content
{
    /// <summary>Context helpers.</summary>
    public static class ContextCompat
    {
        /// <summary>A colour resource as an int.</summary>
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id);
        /// <summary>A drawable resource.</summary>
        public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id);
    }
}

namespace Android.Support.V4.Content.Res
{
    /// <summary>Resources helpers.</summary>
    public static class ResourcesCompat
    {
        /// <summary>A drawable resource.</summary>
        public static Drawable GetDrawable(Resources res, int id, Resources.Theme theme) => res.GetDrawable(id, theme);
    }
}

namespace Android.Support.V7.Graphics
{
    /// <summary>Extracts colours from a bitmap.</summary>
    public class Palette : Java.Lang.Object
    {
        private readonly int? _dominant;
        private Palette(int? dominant) { _dominant = dominant; }

        /// <summary>Starts building from a bitmap.</summary>
        public static Builder From(Bitmap bitmap) => new Builder(bitmap);
        /// <summary>The most common (opaque, 4-bit quantised) colour, or the default when the bitmap has none.</summary>
        public int GetDominantColor(int defaultColor) => _dominant ?? defaultColor;

        /// <summary>Builds a palette.</summary>
        public class Builder : Java.Lang.Object
        {
            private readonly Bitmap _bitmap;
            internal Builder(Bitmap bitmap) { _bitmap = bitmap; }
            /// <summary>Computes the palette.</summary>
            public Palette Generate()
            {
                var top = _bitmap.Pixels.Where(p => ((uint)p >> 24) >= 0x80).GroupBy(p => p & 0x00F0F0F0).OrderByDescending(g => g.Count()).FirstOrDefault()?.ToList();
                return new Palette(top == null ? (int?)null
                    : new Color((int)top.Average(p => (p >> 16) & 0xff), (int)top.Average(p => (p >> 8) & 0xff), (int)top.Average(p => p & 0xff)));
            }
        }
    }
}

namespace Android.Support.Design.Widget
{
    /// <summary>A vertical bar that scrolls with content; raises OffsetChanged.</summary>
    public class AppBarLayout : Android.Widget.LinearLayout
    {
        /// <summary>Inflated from a layout.</summary>
        public AppBarLayout(Context context, IAttributeSet attrs) : base(context, attrs) { Orientation = Android.Widget.Orientation.Vertical; }
        /// <summary>Raised when the bar's vertical offset changes.</summary>
        public event EventHandler<OffsetChangedEventArgs> OffsetChanged;
        /// <summary>Scrolls the bar to an offset (0 = expanded, negative = collapsed by that much).</summary>
        public void SetOffset(int verticalOffset) => OffsetChanged?.Invoke(this, new OffsetChangedEventArgs(this, verticalOffset));

        /// <summary>Offset change data.</summary>
        public class OffsetChangedEventArgs : EventArgs
        {
            /// <summary>Creates the data.</summary>
            public OffsetChangedEventArgs(AppBarLayout appBarLayout, int verticalOffset) { AppBarLayout = appBarLayout; VerticalOffset = verticalOffset; }
            /// <summary>The bar.</summary>
            public AppBarLayout AppBarLayout { get; }
            /// <summary>The offset.</summary>
            public int VerticalOffset { get; }
        }
    }

    /// <summary>A toolbar container that collapses.</summary>
    public class CollapsingToolbarLayout : Android.Widget.FrameLayout
    {
        /// <summary>Inflated from a layout.</summary>
        public CollapsingToolbarLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>Whether it shows its own title.</summary>
        public bool TitleEnabled { get; set; } = true;
    }
}
