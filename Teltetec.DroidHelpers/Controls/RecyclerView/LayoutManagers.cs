// Replaces the maker's missing Teltetec.DroidHelpers.Controls.RecyclerView.ExtraSpaceGridLayoutManager and ExtraSpaceLinearLayoutManager.
using Android.Content;
using Android.Support.V7.Widget;

namespace Teltetec.DroidHelpers.Controls.RecyclerView
{
    /// <summary>
    /// A list layout that lays out rows beyond the visible area, so rows coming into view are ready and scrolling
    /// (also smooth scrolling to a far position) does not stutter. The stand-in list lays out every row, so the extra
    /// space needs nothing more here; on a phone this would answer GetExtraLayoutSpace with a screen height.
    /// </summary>
    public class ExtraSpaceLinearLayoutManager : LinearLayoutManager
    {
        /// <summary>Creates the layout with the given orientation (<see cref="LinearLayoutManager.Vertical"/> or Horizontal).</summary>
        public ExtraSpaceLinearLayoutManager(Context context, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout)
        {
        }
    }

    /// <summary>
    /// A vertical grid layout that lays out rows beyond the visible area (see <see cref="ExtraSpaceLinearLayoutManager"/>).
    /// </summary>
    public class ExtraSpaceGridLayoutManager : GridLayoutManager
    {
        /// <summary>Creates a vertical grid with the given number of columns.</summary>
        public ExtraSpaceGridLayoutManager(Context context, int spanCount) : base(context, spanCount)
        {
        }
    }
}
