/*
 * Tells a grid how many columns each item spans. A load-more placeholder takes two, filling a row
 * in the two-column grids, and every other item takes one.
 */
using Android.Support.V7.Widget;
using Raldalia.Core.Domain.CoreTypes;
using Raldalia.Droid.Adapters;

namespace Raldalia.Droid.Views.Details.SeeAll
{
    public class AlbumsViewSpanSizeLookup : GridLayoutManager.SpanSizeLookup
    {
        public SeeAllRecyclerAdapter Adapter { get; set; }
        public override int GetSpanSize(int position)
        {
            // Adapter must be assigned before the grid lays out, because GetItem is called for
            // each position.
            if (Adapter.GetItem(position) is LoadMorePlaceholder)
                return 2;

            return 1;
        }
    }
}
