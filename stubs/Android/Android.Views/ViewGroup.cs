// Plain stand-in for Android's ViewGroup, Window, window manager, tree observer and property animator (the Android host cannot run here).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    /// <summary>A view holding child views.</summary>
    public abstract class ViewGroup : View, IViewParent
    {
        private readonly List<View> _children = new List<View>();

        /// <summary>A group made in code.</summary>
        protected ViewGroup(Context context) : base(context) { }
        /// <summary>A group inflated from a layout element.</summary>
        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>A group inflated with a default style.</summary>
        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        /// <summary>Wraps a Java peer (none here).</summary>
        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal IReadOnlyList<View> Children => _children;
        /// <summary>Number of children.</summary>
        public int ChildCount => _children.Count;
        /// <summary>The child at an index, or null.</summary>
        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;
        /// <summary>Index of a child, or -1.</summary>
        public int IndexOfChild(View child) => _children.IndexOf(child);

        /// <summary>Adds a child at the end.</summary>
        public void AddView(View child) => AddView(child, -1, child.LayoutParameters);
        /// <summary>Adds a child at an index (-1 = end).</summary>
        public void AddView(View child, int index) => AddView(child, index, child.LayoutParameters);
        /// <summary>Adds a child with layout parameters.</summary>
        public void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);

        /// <summary>Adds a child at an index with layout parameters; throws IllegalStateException when it already has a parent.</summary>
        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child.Parent != null)
            {
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }
            child.LayoutParameters = @params ?? GenerateDefaultLayoutParams();
            child.Parent = this;
            _children.Insert(index < 0 || index > _children.Count ? _children.Count : index, child);
            if (IsAttachedToWindow)
            {
                child.SetAttached(true);
            }
            RequestLayout();
        }

        /// <summary>Removes a child.</summary>
        public virtual void RemoveView(View view)
        {
            if (_children.Remove(view))
            {
                view.Parent = null;
                view.SetAttached(false);
                RequestLayout();
            }
        }

        /// <summary>Removes all children.</summary>
        public virtual void RemoveAllViews() => _children.ToList().ForEach(RemoveView);

        /// <summary>Layout parameters for a child element of a layout (layout_width/height, layout_margin*).</summary>
        public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            var lp = GenerateDefaultLayoutParams();
            var res = Context.Resources;
            int Size(string name, int def)
            {
                string v = res.Resolve(attrs.GetAttributeValue(AndroidNamespace, name));
                return v == null ? def : v == "match_parent" || v == "fill_parent" ? LayoutParams.MatchParent : v == "wrap_content" ? LayoutParams.WrapContent : (int)Math.Round(res.ParseDimension(v));
            }
            lp.Width = Size("layout_width", lp.Width);
            lp.Height = Size("layout_height", lp.Height);
            if (lp is MarginLayoutParams m)
            {
                int all = Size("layout_margin", 0);
                m.SetMargins(Size("layout_marginLeft", Size("layout_marginStart", all)), Size("layout_marginTop", all), Size("layout_marginRight", Size("layout_marginEnd", all)), Size("layout_marginBottom", all));
            }
            return lp;
        }

        /// <summary>The layout parameters children get by default.</summary>
        protected virtual LayoutParams GenerateDefaultLayoutParams() => new MarginLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        /// <summary>Dispatches a touch to the topmost visible child under it (in child coordinates), else handles it itself.</summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            if (OnInterceptTouchEvent(e))
            {
                return base.DispatchTouchEvent(e);
            }
            for (int i = _children.Count - 1; i >= 0; i--)
            {
                var child = _children[i];
                float x = e.GetX() + ScrollX - child.GetX(), y = e.GetY() + ScrollY - child.GetY();
                if (child.Visibility == ViewStates.Visible && x >= 0 && y >= 0 && x < child.Width && y < child.Height && child.DispatchTouchEvent(e.At(x, y)))
                {
                    return true;
                }
            }
            return base.DispatchTouchEvent(e);
        }

        /// <summary>Return true to take a touch from the children.</summary>
        public virtual bool OnInterceptTouchEvent(MotionEvent e) => false;

        /// <summary>Draws the children: translated onto the same bitmap, or each on a canvas of its own size when there are no pixels.</summary>
        protected override void DispatchDraw(Canvas canvas)
        {
            foreach (var child in _children.Where(c => c.Visibility == ViewStates.Visible).ToList())
            {
                if (!canvas.HasBitmap)
                {
                    child.Draw(new Canvas(child.Width, child.Height));
                    continue;
                }
                canvas.Save(SaveFlags.Matrix);
                canvas.Translate(child.GetX() - ScrollX, child.GetY() - ScrollY);
                child.Draw(canvas);
                canvas.Restore();
            }
        }

        internal override View FindById(int id)
        {
            if (Id == id)
            {
                return this;
            }
            foreach (var child in _children)
            {
                var found = child.FindById(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>Orientation in which children are stacked: 0 horizontal, 1 vertical, -1 on top of each other.</summary>
        internal virtual int StackOrientation => -1;
        /// <summary>Number of columns of a vertical stack (grids).</summary>
        internal virtual int Columns => 1;
        /// <summary>Columns a child spans in a grid.</summary>
        internal virtual int SpanSizeOf(View child) => 1;

        private static int Outer(View c, bool vertical) =>
            c.LayoutParameters is MarginLayoutParams m ? (vertical ? m.TopMargin + m.BottomMargin : m.LeftMargin + m.RightMargin) : 0;

        /// <summary>The children (Gone ones excluded) by row with their first column; a row holds one child unless in a grid.</summary>
        private List<List<(View Child, int Column, int Span)>> Rows()
        {
            var rows = new List<List<(View, int, int)>>();
            int column = Columns;
            foreach (var child in _children.Where(c => c.Visibility != ViewStates.Gone))
            {
                int span = Math.Clamp(SpanSizeOf(child), 1, Columns);
                if (StackOrientation != 1 || column + span > Columns)
                {
                    rows.Add(new List<(View, int, int)>());
                    column = 0;
                }
                rows[rows.Count - 1].Add((child, column, span));
                column += span;
            }
            return rows;
        }

        internal override void Measure(int availableWidth, int availableHeight)
        {
            base.Measure(availableWidth, availableHeight);
            int innerWidth = _measuredWidth - PaddingLeft - PaddingRight, innerHeight = (LayoutParameters?.Height == LayoutParams.WrapContent ? availableHeight : _measuredHeight) - PaddingTop - PaddingBottom;
            foreach (var cell in Rows().SelectMany(r => r))
            {
                int w = StackOrientation == 1 ? innerWidth * cell.Span / Columns : innerWidth;
                cell.Child.Measure(Math.Max(0, w - Outer(cell.Child, false)), Math.Max(0, innerHeight - Outer(cell.Child, true)));
            }
            if (LayoutParameters?.Height == LayoutParams.WrapContent)
            {
                _measuredHeight = Math.Min(availableHeight, WrapHeight(_measuredWidth));
            }
        }

        internal override int WrapHeight(int width)
        {
            var heights = Rows().Select(r => r.Max(c => c.Child._measuredHeight + Outer(c.Child, true))).ToList();
            return (heights.Count == 0 ? 0 : StackOrientation == 1 ? heights.Sum() : heights.Max()) + PaddingTop + PaddingBottom;
        }

        internal void LayoutChildren()
        {
            foreach (var gone in _children.Where(c => c.Visibility == ViewStates.Gone))
            {
                gone.Layout(PaddingLeft, PaddingTop, PaddingLeft, PaddingTop);
            }
            int x = PaddingLeft, y = PaddingTop, columnWidth = (Width - PaddingLeft - PaddingRight) / Math.Max(1, Columns);
            foreach (var row in Rows())
            {
                int rowHeight = 0;
                foreach (var (child, column, _) in row)
                {
                    var m = child.LayoutParameters as MarginLayoutParams;
                    var inset = child._decorInsets ?? new Rect();
                    int left = (StackOrientation == 1 ? PaddingLeft + column * columnWidth : x) + (m?.LeftMargin ?? 0) + inset.Left;
                    int top = (StackOrientation == -1 ? PaddingTop : y) + (m?.TopMargin ?? 0) + inset.Top;
                    child.Layout(left, top, left + child._measuredWidth, top + child._measuredHeight);
                    x = left + child._measuredWidth + (m?.RightMargin ?? 0) + inset.Right;
                    rowHeight = Math.Max(rowHeight, child._measuredHeight + Outer(child, true) + inset.Top + inset.Bottom);
                }
                y += rowHeight;
            }
        }

        /// <summary>Size of a child.</summary>
        public class LayoutParams : Java.Lang.Object
        {
            /// <summary>As big as the parent.</summary>
            public const int MatchParent = -1;
            /// <summary>As big as the content.</summary>
            public const int WrapContent = -2;
            /// <summary>Parameters of a size.</summary>
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            /// <summary>Width in pixels, or MatchParent / WrapContent.</summary>
            public int Width { get; set; }
            /// <summary>Height in pixels, or MatchParent / WrapContent.</summary>
            public int Height { get; set; }
        }

        /// <summary>Size and margins of a child.</summary>
        public class MarginLayoutParams : LayoutParams
        {
            /// <summary>Parameters of a size, no margins.</summary>
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            /// <summary>Margin in pixels.</summary>
            public int LeftMargin { get; set; }
            /// <summary>Margin in pixels.</summary>
            public int TopMargin { get; set; }
            /// <summary>Margin in pixels.</summary>
            public int RightMargin { get; set; }
            /// <summary>Margin in pixels.</summary>
            public int BottomMargin { get; set; }
            /// <summary>Sets all margins.</summary>
            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }
    }

    /// <summary>The root of an activity window: holds the content frame (Android.Resource.Id.Content), the focus, and runs layout passes.</summary>
    internal sealed class DecorView : Android.Widget.FrameLayout
    {
        private bool _layoutScheduled;

        public DecorView(Context context) : base(context)
        {
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            Content = new Android.Widget.FrameLayout(context) { Id = Android.Resource.Id.Content, LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent) };
            AddView(Content);
        }

        public Android.Widget.FrameLayout Content { get; }
        public View Focused { get; set; }

        public void ScheduleLayout()
        {
            if (!_layoutScheduled && IsAttachedToWindow)
            {
                _layoutScheduled = true;
                Looper.MainLooper.Post(PerformLayout);
            }
        }

        /// <summary>Measures and lays out the window to the screen, raises GlobalLayout, then draws the tree (without pixels).</summary>
        public void PerformLayout()
        {
            _layoutScheduled = false;
            var metrics = Resources.DisplayMetrics;
            Measure(metrics.WidthPixels, metrics.HeightPixels);
            Layout(0, 0, metrics.WidthPixels, metrics.HeightPixels);
            ViewTreeObserver.RaiseGlobalLayout();
            Draw(new Canvas(metrics.WidthPixels, metrics.HeightPixels));
        }

        internal void Attach() => SetAttached(true);
        internal void Detach() => SetAttached(false);
    }

    /// <summary>An activity's window.</summary>
    public class Window : Java.Lang.Object
    {
        internal Window(Context context) { Decor = new DecorView(context); }
        internal DecorView Decor { get; }
        /// <summary>The root view of the window.</summary>
        public View DecorView => Decor;
        /// <summary>The soft-input mode.</summary>
        public SoftInput SoftInputMode { get; private set; }
        /// <summary>Sets the soft-input mode.</summary>
        public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;
    }

    /// <summary>The window manager service.</summary>
    public interface IWindowManager : IJavaObject
    {
        /// <summary>The screen.</summary>
        Display DefaultDisplay { get; }
    }

    internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
    {
        internal static readonly WindowManagerImpl Instance = new WindowManagerImpl();
        public Display DefaultDisplay { get; } = new Display();
    }

    /// <summary>The pretend screen (its size is Resources.DisplayMetrics).</summary>
    public class Display : Java.Lang.Object
    {
        internal Display() { }
        /// <summary>The usable size in pixels.</summary>
        public void GetSize(Point outSize) => GetRealSize(outSize);
        /// <summary>The full size in pixels.</summary>
        public void GetRealSize(Point outSize)
        {
            var metrics = Android.Content.Res.Resources.Instance.DisplayMetrics;
            outSize.X = metrics.WidthPixels;
            outSize.Y = metrics.HeightPixels;
        }
    }

    /// <summary>Window-wide layout notifications.</summary>
    public class ViewTreeObserver : Java.Lang.Object
    {
        /// <summary>Raised after each layout pass.</summary>
        public event EventHandler GlobalLayout;
        /// <summary>Always usable here.</summary>
        public bool IsAlive => true;
        internal void RaiseGlobalLayout() => GlobalLayout?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Animates view properties; each value is applied at once (animations complete instantly here).</summary>
    public class ViewPropertyAnimator : Java.Lang.Object
    {
        private readonly View _view;
        internal ViewPropertyAnimator(View view) { _view = view; }

        /// <summary>The duration (ms).</summary>
        public long Duration { get; private set; }
        /// <summary>Sets alpha.</summary>
        public ViewPropertyAnimator Alpha(float value) { _view.Alpha = value; return this; }
        /// <summary>Sets the horizontal translation.</summary>
        public ViewPropertyAnimator TranslationX(float value) { _view.TranslationX = value; return this; }
        /// <summary>Sets the vertical translation.</summary>
        public ViewPropertyAnimator TranslationY(float value) { _view.TranslationY = value; return this; }
        /// <summary>Sets the horizontal scale.</summary>
        public ViewPropertyAnimator ScaleX(float value) { _view.ScaleX = value; return this; }
        /// <summary>Sets the vertical scale.</summary>
        public ViewPropertyAnimator ScaleY(float value) { _view.ScaleY = value; return this; }
        /// <summary>Sets the duration.</summary>
        public ViewPropertyAnimator SetDuration(long duration) { Duration = duration; return this; }
        /// <summary>Sets the start delay.</summary>
        public ViewPropertyAnimator SetStartDelay(long delay) => this;
        /// <summary>Sets the interpolator.</summary>
        public ViewPropertyAnimator SetInterpolator(Android.Animation.ITimeInterpolator interpolator) => this;
        /// <summary>Starts (the values are already applied); lays the window out again.</summary>
        public void Start() => _view.RequestLayout();
    }
}

namespace Android.Animation
{
    /// <summary>Maps animation time to progress.</summary>
    public interface ITimeInterpolator : IJavaObject
    {
        /// <summary>Progress for an input fraction.</summary>
        float GetInterpolation(float input);
    }
}
