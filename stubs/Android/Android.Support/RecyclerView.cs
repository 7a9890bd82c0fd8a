// Plain stand-in for Android's support-v7 RecyclerView (binds every position, no recycling), its layout managers and Toolbar (the Android host cannot run here).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V7.Widget
{
    /// <summary>A list: every position of the adapter gets a view holder, created and bound, whose item view becomes a child.</summary>
    public class RecyclerView : ViewGroup
    {
        /// <summary>No position.</summary>
        public const int NoPosition = -1;
        private readonly List<ItemDecoration> _decorations = new List<ItemDecoration>();
        private readonly List<OnScrollListener> _scrollListeners = new List<OnScrollListener>();
        private readonly List<ViewHolder> _holders = new List<ViewHolder>();
        private Adapter _adapter;
        private LayoutManager _layout;
        private ItemAnimator _animator;
        private bool _stale;

        /// <summary>Made in code.</summary>
        public RecyclerView(Context context) : base(context) { }
        /// <summary>Inflated from a layout.</summary>
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>Inflated with a default style.</summary>
        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        /// <summary>Wraps a Java peer (none here).</summary>
        protected RecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>Whether the size does not depend on the content.</summary>
        public bool HasFixedSize { get; set; }
        /// <summary>Raised before children see a touch; set Handled to take it.</summary>
        public event EventHandler<InterceptTouchEventEventArgs> InterceptTouchEvent;

        /// <summary>The adapter.</summary>
        public virtual Adapter GetAdapter() => _adapter;
        /// <summary>Sets the adapter and binds every position.</summary>
        public virtual void SetAdapter(Adapter adapter)
        {
            _adapter?.Observers.Remove(this);
            _adapter = adapter;
            _adapter?.Observers.Add(this);
            Rebuild();
        }
        /// <summary>The layout manager.</summary>
        public LayoutManager GetLayoutManager() => _layout;
        /// <summary>Sets the layout manager (items are shown only with one); as on Android, items are laid out on the next pass of the UI loop.</summary>
        public void SetLayoutManager(LayoutManager layout)
        {
            _layout = layout;
            if (layout != null)
            {
                layout.Recycler = this;
            }
            Looper.MainLooper.Post(() => Rebuild());
        }
        /// <summary>The item animator.</summary>
        public ItemAnimator GetItemAnimator() => _animator;
        /// <summary>Sets the item animator.</summary>
        public void SetItemAnimator(ItemAnimator animator) => _animator = animator;
        /// <summary>Adds a decoration (item offsets).</summary>
        public void AddItemDecoration(ItemDecoration decoration) { _decorations.Add(decoration); Decorate(); }
        /// <summary>Removes a decoration.</summary>
        public void RemoveItemDecoration(ItemDecoration decoration) { _decorations.Remove(decoration); Decorate(); }
        /// <summary>Adds a scroll listener.</summary>
        public void AddOnScrollListener(OnScrollListener listener) => _scrollListeners.Add(listener);
        /// <summary>Removes a scroll listener.</summary>
        public void RemoveOnScrollListener(OnScrollListener listener) => _scrollListeners.Remove(listener);
        /// <summary>Scrolls so a position is first.</summary>
        public void ScrollToPosition(int position) => _layout?.ScrollToPosition(position);
        /// <summary>Scrolls smoothly to a position (through the layout manager).</summary>
        public void SmoothScrollToPosition(int position) => _layout?.SmoothScrollToPosition(this, new State(), position);
        /// <summary>Scrolls by pixels.</summary>
        public void SmoothScrollBy(int dx, int dy) => _layout?.ScrollBy(dx, dy);
        /// <summary>The adapter position of an item view, or NoPosition.</summary>
        public int GetChildAdapterPosition(View child) => GetChildViewHolder(child)?.AdapterPosition ?? NoPosition;
        /// <summary>The layout position of an item view, or NoPosition.</summary>
        public int GetChildLayoutPosition(View child) => GetChildViewHolder(child)?.LayoutPosition ?? NoPosition;
        /// <summary>The holder of an item view.</summary>
        public ViewHolder GetChildViewHolder(View child) => _holders.FirstOrDefault(h => h.ItemView == child);
        /// <summary>The holder bound to a position.</summary>
        public ViewHolder FindViewHolderForAdapterPosition(int position) => _holders.FirstOrDefault(h => h.AdapterPosition == position);

        /// <summary>Raises InterceptTouchEvent.</summary>
        public override bool OnInterceptTouchEvent(MotionEvent e)
        {
            var args = new InterceptTouchEventEventArgs(false, e);
            InterceptTouchEvent?.Invoke(this, args);
            return args.Handled;
        }

        internal override int StackOrientation => _layout?.Direction ?? 1;
        internal override int Columns => (_layout as GridLayoutManager)?.SpanCount ?? 1;
        internal override int SpanSizeOf(View child) => (child.LayoutParameters as GridLayoutManager.LayoutParams)?.SpanSize ?? 1;
        internal IReadOnlyList<ViewHolder> Holders => _holders;
        internal void NotifyScrolled(int dx, int dy) => _scrollListeners.ToList().ForEach(l => l.OnScrolled(this, dx, dy));

        /// <summary>Layout parameters of item views (match width, wrap height).</summary>
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

        /// <summary>Visibility; as on Android, a list that is not shown binds nothing until it is shown.</summary>
        public override ViewStates Visibility { get => base.Visibility; set { base.Visibility = value; if (value == ViewStates.Visible && _stale) Rebuild(); } }

        /// <summary>Recycles every holder, then creates and binds one per position.</summary>
        internal void Rebuild(int insertedStart = -1, int insertedCount = 0)
        {
            if (!Looper.MainLooper.IsCurrentThread)
            {
                Looper.MainLooper.Post(() => Rebuild(insertedStart, insertedCount));
                return;
            }
            if (_stale = Visibility != ViewStates.Visible)
            {
                return;
            }
            foreach (var old in _holders)
            {
                _adapter?.OnViewRecycled(old);
                old.AdapterPosition = NoPosition;
            }
            _holders.Clear();
            RemoveAllViews();
            if (_adapter == null || _layout == null)
            {
                return;
            }
            var grid = _layout as GridLayoutManager;
            int column = 0;
            for (int position = 0; position < _adapter.ItemCount; position++)
            {
                int type = _adapter.GetItemViewType(position);
                var holder = _adapter.OnCreateViewHolder(this, type);
                holder.ItemViewType = type;
                holder.AdapterPosition = position;
                _adapter.OnBindViewHolder(holder, position);
                _holders.Add(holder);
                var lp = holder.ItemView.LayoutParameters;
                if (grid != null)
                {
                    int span = Math.Clamp(grid.GetSpanSizeLookup()?.GetSpanSize(position) ?? 1, 1, grid.SpanCount);
                    column = column + span > grid.SpanCount ? 0 : column;
                    lp = new GridLayoutManager.LayoutParams(lp?.Width ?? LayoutParams.MatchParent, lp?.Height ?? LayoutParams.WrapContent) { SpanIndex = column, SpanSize = span };
                    column = (column + span) % grid.SpanCount;
                }
                AddView(holder.ItemView, lp ?? GenerateDefaultLayoutParams());
            }
            Decorate();
            if (insertedStart >= 0 && _animator != null)
            {
                _holders.Skip(insertedStart).Take(insertedCount).ToList().ForEach(h => _animator.AnimateAdd(h));
                _animator.RunPendingAnimations();
            }
        }

        internal void Removing(int start, int count)
        {
            if (_animator != null)
            {
                _holders.Skip(start).Take(count).ToList().ForEach(h => _animator.AnimateRemove(h));
                _animator.RunPendingAnimations();
            }
        }

        private void Decorate()
        {
            foreach (var holder in _holders)
            {
                var offsets = new Rect();
                _decorations.ForEach(d => d.GetItemOffsets(offsets, holder.ItemView, this, new State()));
                holder.ItemView._decorInsets = offsets;
            }
            RequestLayout();
        }

        /// <summary>Holds an item view and its position.</summary>
        public abstract class ViewHolder : Java.Lang.Object
        {
            /// <summary>A holder of an item view.</summary>
            protected ViewHolder(View itemView) { ItemView = itemView ?? throw new ArgumentNullException(nameof(itemView)); }
            /// <summary>The item view.</summary>
            public View ItemView { get; }
            /// <summary>The view type it was created for.</summary>
            public int ItemViewType { get; internal set; }
            /// <summary>The bound position (NoPosition when recycled).</summary>
            public int AdapterPosition { get; internal set; } = NoPosition;
            /// <summary>The laid-out position.</summary>
            public int LayoutPosition => AdapterPosition;
        }

        /// <summary>Supplies and binds item views; notify* methods rebind the lists showing it.</summary>
        public abstract class Adapter : Java.Lang.Object
        {
            internal List<RecyclerView> Observers { get; } = new List<RecyclerView>();
            /// <summary>Number of items.</summary>
            public abstract int ItemCount { get; }
            /// <summary>The view type of a position.</summary>
            public virtual int GetItemViewType(int position) => 0;
            /// <summary>A stable id of a position.</summary>
            public virtual long GetItemId(int position) => NoPosition;
            /// <summary>Creates a holder for a view type.</summary>
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            /// <summary>Binds a holder to a position.</summary>
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            /// <summary>Called when a holder is recycled.</summary>
            public virtual void OnViewRecycled(Java.Lang.Object holder) { }
            /// <summary>Everything changed.</summary>
            public void NotifyDataSetChanged() => Observers.ToList().ForEach(r => r.Rebuild());
            /// <summary>An item changed.</summary>
            public void NotifyItemChanged(int position) => NotifyDataSetChanged();
            /// <summary>Items changed.</summary>
            public void NotifyItemRangeChanged(int positionStart, int itemCount) => NotifyDataSetChanged();
            /// <summary>An item was inserted (animated by the item animator).</summary>
            public void NotifyItemInserted(int position) => NotifyItemRangeInserted(position, 1);
            /// <summary>Items were inserted (animated by the item animator).</summary>
            public void NotifyItemRangeInserted(int positionStart, int itemCount) => Observers.ToList().ForEach(r => r.Rebuild(positionStart, itemCount));
            /// <summary>An item was removed.</summary>
            public void NotifyItemRemoved(int position) => NotifyItemRangeRemoved(position, 1);
            /// <summary>Items were removed (animated by the item animator).</summary>
            public void NotifyItemRangeRemoved(int positionStart, int itemCount) => Observers.ToList().ForEach(r => { r.Removing(positionStart, itemCount); r.Rebuild(); });
            /// <summary>An item moved.</summary>
            public void NotifyItemMoved(int fromPosition, int toPosition) => NotifyDataSetChanged();
        }

        /// <summary>Adds offsets (and drawing) to items.</summary>
        public abstract class ItemDecoration : Java.Lang.Object
        {
            /// <summary>Sets the offsets of an item view.</summary>
            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state) { }
        }

        /// <summary>Receives scrolls.</summary>
        public abstract class OnScrollListener : Java.Lang.Object
        {
            /// <summary>The list scrolled by (dx, dy).</summary>
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
        }

        /// <summary>State passed to layout helpers.</summary>
        public class State : Java.Lang.Object { }

        /// <summary>Layout parameters of item views.</summary>
        public new class LayoutParams : MarginLayoutParams
        {
            /// <summary>Parameters of a size.</summary>
            public LayoutParams(int width, int height) : base(width, height) { }
        }

        /// <summary>Animates item changes.</summary>
        public abstract class ItemAnimator : Java.Lang.Object
        {
            /// <summary>An item was added; return true to animate it in RunPendingAnimations.</summary>
            public virtual bool AnimateAdd(ViewHolder holder) => false;
            /// <summary>An item is being removed; return true to animate it in RunPendingAnimations.</summary>
            public virtual bool AnimateRemove(ViewHolder holder) => false;
            /// <summary>Runs the animations asked for.</summary>
            public virtual void RunPendingAnimations() { }
        }

        /// <summary>Scrolls to a target position.</summary>
        public abstract class SmoothScroller : Java.Lang.Object
        {
            /// <summary>The position to reach.</summary>
            public int TargetPosition { get; set; } = NoPosition;
            internal virtual void Run(LayoutManager layout) => layout.ScrollToPosition(TargetPosition);
        }

        /// <summary>Positions items and answers what is visible (items are laid out in a row, column or grid).</summary>
        public abstract class LayoutManager : Java.Lang.Object
        {
            private int _first;
            internal RecyclerView Recycler { get; set; }
            internal virtual int Direction => 1;
            /// <summary>Number of item views.</summary>
            public int ChildCount => Recycler?.ChildCount ?? 0;
            /// <summary>Number of items.</summary>
            public int ItemCount => Recycler?.GetAdapter()?.ItemCount ?? 0;
            /// <summary>An item view by index.</summary>
            public View GetChildAt(int index) => Recycler?.GetChildAt(index);
            /// <summary>The item view of a position.</summary>
            public View FindViewByPosition(int position) => Recycler?.FindViewHolderForAdapterPosition(position)?.ItemView;
            /// <summary>Whether it scrolls vertically.</summary>
            public virtual bool CanScrollVertically() => false;
            /// <summary>Whether it scrolls horizontally.</summary>
            public virtual bool CanScrollHorizontally() => false;
            /// <summary>Makes a position the first shown and reports the scroll.</summary>
            public virtual void ScrollToPosition(int position)
            {
                int old = _first;
                _first = Math.Clamp(position, 0, Math.Max(0, ItemCount - 1));
                int delta = Extent(old, _first);
                Recycler?.NotifyScrolled(Direction == 0 ? delta : 0, Direction == 1 ? delta : 0);
            }
            /// <summary>Scrolls smoothly (at once here) to a position.</summary>
            public virtual void SmoothScrollToPosition(RecyclerView recyclerView, State state, int position) => ScrollToPosition(position);
            /// <summary>Runs a smooth scroller.</summary>
            public void StartSmoothScroll(SmoothScroller smoothScroller) => smoothScroller.Run(this);

            internal void ScrollBy(int dx, int dy)
            {
                int pixels = Direction == 1 ? dy : dx, position = _first;
                while (pixels > 0 && position < ItemCount - 1 && ItemSize(position) <= pixels)
                {
                    pixels -= ItemSize(position++);
                }
                _first = position;
                Recycler?.NotifyScrolled(dx, dy);
            }

            /// <summary>The first, last, last complete visible positions (-1 when none), from item sizes and the list's size.</summary>
            internal (int First, int Last, int LastComplete) Visible()
            {
                if (ChildCount == 0)
                {
                    return (NoPosition, NoPosition, NoPosition);
                }
                var metrics = Recycler.Resources.DisplayMetrics;
                int extent = Direction == 1 ? (Recycler.Height > 0 ? Recycler.Height : metrics.HeightPixels) : (Recycler.Width > 0 ? Recycler.Width : metrics.WidthPixels);
                int used = 0, last = _first, complete = NoPosition;
                for (int p = _first; p < ItemCount && used < extent; p++)
                {
                    used += ItemSize(p);
                    last = p;
                    complete = used <= extent ? p : complete;
                }
                return (_first, last, complete);
            }

            private int ItemSize(int position)
            {
                var view = FindViewByPosition(position);
                int size = view == null ? 0 : Direction == 1 ? view.Height : view.Width;
                return size > 0 ? size : (int)(48 * Recycler.Resources.DisplayMetrics.Density);
            }

            private int Extent(int from, int to) => Enumerable.Range(Math.Min(from, to), Math.Abs(to - from)).Sum(ItemSize) * Math.Sign(to - from);
        }

        /// <summary>Touch-intercept data.</summary>
        public class InterceptTouchEventEventArgs : EventArgs
        {
            /// <summary>Creates the data.</summary>
            public InterceptTouchEventEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            /// <summary>The touch.</summary>
            public MotionEvent Event { get; }
            /// <summary>Set to take the touch from the items.</summary>
            public bool Handled { get; set; }
        }
    }

    /// <summary>Lays items out in a row or column.</summary>
    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        /// <summary>Row.</summary>
        public const int Horizontal = 0;
        /// <summary>Column.</summary>
        public const int Vertical = 1;

        /// <summary>A vertical manager.</summary>
        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
        /// <summary>A manager of an orientation.</summary>
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; ReverseLayout = reverseLayout; }

        /// <summary>The orientation (Horizontal or Vertical).</summary>
        public int Orientation { get; set; }
        /// <summary>Whether items run from the end.</summary>
        public bool ReverseLayout { get; set; }
        internal override int Direction => Orientation;
        /// <inheritdoc/>
        public override bool CanScrollVertically() => Orientation == Vertical;
        /// <inheritdoc/>
        public override bool CanScrollHorizontally() => Orientation == Horizontal;
        /// <summary>First (partly) visible position.</summary>
        public int FindFirstVisibleItemPosition() => Visible().First;
        /// <summary>Last (partly) visible position.</summary>
        public int FindLastVisibleItemPosition() => Visible().Last;
        /// <summary>Last fully visible position.</summary>
        public int FindLastCompletelyVisibleItemPosition() => Visible().LastComplete;
    }

    /// <summary>Lays items out in a grid of spans.</summary>
    public class GridLayoutManager : LinearLayoutManager
    {
        private SpanSizeLookup _lookup;
        /// <summary>A vertical grid.</summary>
        public GridLayoutManager(Context context, int spanCount) : base(context, Vertical, false) { SpanCount = spanCount; }
        /// <summary>The number of columns.</summary>
        public int SpanCount { get; set; }
        /// <summary>Sets how many spans each position takes.</summary>
        public void SetSpanSizeLookup(SpanSizeLookup lookup) => _lookup = lookup;
        /// <summary>The span lookup.</summary>
        public SpanSizeLookup GetSpanSizeLookup() => _lookup;

        /// <summary>Says how many spans a position takes.</summary>
        public abstract class SpanSizeLookup : Java.Lang.Object
        {
            /// <summary>Spans of a position.</summary>
            public abstract int GetSpanSize(int position);
        }

        /// <summary>Layout parameters of grid items.</summary>
        public new class LayoutParams : RecyclerView.LayoutParams
        {
            /// <summary>Parameters of a size.</summary>
            public LayoutParams(int width, int height) : base(width, height) { }
            /// <summary>The first column.</summary>
            public int SpanIndex { get; internal set; }
            /// <summary>Columns taken.</summary>
            public int SpanSize { get; internal set; } = 1;
        }
    }

    /// <summary>A smooth scroller for linear managers.</summary>
    public class LinearSmoothScroller : RecyclerView.SmoothScroller
    {
        private readonly Context _context;
        private RecyclerView.LayoutManager _layout;
        /// <summary>A scroller.</summary>
        public LinearSmoothScroller(Context context) { _context = context; }
        /// <summary>Direction to the target: (0, ±1) for columns, (±1, 0) for rows.</summary>
        public virtual PointF ComputeScrollVectorForPosition(int targetPosition)
        {
            int first = (_layout as LinearLayoutManager)?.FindFirstVisibleItemPosition() ?? 0;
            int sign = targetPosition < first ? -1 : 1;
            return _layout?.CanScrollHorizontally() == true ? new PointF(sign, 0) : new PointF(0, sign);
        }
        /// <summary>Milliseconds per pixel of scrolling.</summary>
        protected virtual float CalculateSpeedPerPixel(DisplayMetrics displayMetrics) => 25f / (160 * displayMetrics.Density);
        internal override void Run(RecyclerView.LayoutManager layout)
        {
            _layout = layout;
            var vector = ComputeScrollVectorForPosition(TargetPosition);
            CalculateSpeedPerPixel(_context.Resources.DisplayMetrics);
            if (vector != null)
            {
                layout.ScrollToPosition(TargetPosition);
            }
        }
    }

    /// <summary>Base of item animators animating adds and removes.</summary>
    public abstract class SimpleItemAnimator : RecyclerView.ItemAnimator { }

    /// <summary>An app bar; its title is shown by a TextView child.</summary>
    public class Toolbar : Android.Widget.FrameLayout
    {
        private Android.Widget.TextView _title;
        /// <summary>Inflated from a layout.</summary>
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>The title.</summary>
        public string Title
        {
            get => _title?.Text;
            set
            {
                if (_title == null)
                {
                    _title = new Android.Widget.TextView(Context);
                    AddView(_title, 0);
                }
                _title.Text = value;
            }
        }
    }
}
