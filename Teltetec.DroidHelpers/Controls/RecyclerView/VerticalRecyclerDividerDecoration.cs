// Replaces the maker's missing Teltetec.DroidHelpers.Controls.RecyclerView.VerticalRecyclerDividerDecoration.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;
using Android.Views;
using Teltetec.DroidHelpers.Extensions;

namespace Teltetec.DroidHelpers.Controls.RecyclerView
{
    // The enclosing namespace is also called RecyclerView, so the widget is named through an alias.
    using RecyclerView = Android.Support.V7.Widget.RecyclerView;

    /// <summary>
    /// Divider lines between the rows of a vertical list: a drawable or colour resource drawn across the row width,
    /// inset by <c>offset</c> dp on both sides. Rows get room for the divider below them; optionally also above the
    /// first row and below the last one.
    /// </summary>
    public class VerticalRecyclerDividerDecoration : RecyclerView.ItemDecoration
    {
        private readonly Drawable _divider;
        private readonly int _inset;
        private readonly bool _showFirst;
        private readonly bool _showLast;

        /// <summary>
        /// Creates the decoration: <paramref name="drawableOrColorResId"/> names a drawable or a colour; colours and
        /// drawables without their own height are 1 px high.
        /// </summary>
        public VerticalRecyclerDividerDecoration(Context context, int drawableOrColorResId, int offset, bool showFirstDivider = false, bool showLastDivider = false)
        {
            _divider = ContextCompat.GetDrawable(context, drawableOrColorResId);
            _inset = offset.DpToPixels();
            _showFirst = showFirstDivider;
            _showLast = showLastDivider;
        }

        /// <summary>Height of the divider in pixels.</summary>
        public int DividerHeight => Math.Max(1, _divider?.MinimumHeight ?? 1);

        /// <inheritdoc/>
        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            base.GetItemOffsets(outRect, view, parent, state);
            int position = parent.GetChildAdapterPosition(view);
            int count = parent.GetAdapter()?.ItemCount ?? 0;
            if (position == RecyclerView.NoPosition)
            {
                return;
            }

            if (position == 0 && _showFirst)
            {
                outRect.Top = DividerHeight;
            }

            if (position < count - 1 || _showLast)
            {
                outRect.Bottom = DividerHeight;
            }
        }

        /// <summary>Draws the dividers of the list's rows (Android calls this when the list draws).</summary>
        public virtual void OnDraw(Canvas canvas, RecyclerView parent, RecyclerView.State state)
        {
            if (_divider == null)
            {
                return;
            }

            int left = parent.PaddingLeft + _inset, right = parent.Width - parent.PaddingRight - _inset;
            int count = parent.GetAdapter()?.ItemCount ?? 0;
            for (int i = 0; i < parent.ChildCount; i++)
            {
                var child = parent.GetChildAt(i);
                int position = parent.GetChildAdapterPosition(child);
                if (position == 0 && _showFirst)
                {
                    DrawAt(canvas, left, right, child.Top - DividerHeight);
                }

                if (position < count - 1 || _showLast)
                {
                    DrawAt(canvas, left, right, child.Top + child.Height);
                }
            }
        }

        private void DrawAt(Canvas canvas, int left, int right, int top)
        {
            _divider.Bounds = new Rect(left, top, right, top + DividerHeight);
            _divider.Draw(canvas);
        }
    }
}
