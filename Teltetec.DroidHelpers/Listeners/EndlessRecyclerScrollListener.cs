// Replaces the maker's missing Teltetec.DroidHelpers.Listeners.EndlessRecyclerScrollListener.
using System;
using Android.Support.V7.Widget;

namespace Teltetec.DroidHelpers.Listeners
{
    /// <summary>
    /// Asks for the next page of a list: raises <see cref="MoreItemsRequested"/> once when scrolling down brings the
    /// last row within <see cref="VisibleThreshold"/> rows of the end, then waits until the owner reports more items
    /// through <see cref="TotalItemCount"/> (a smaller count, e.g. a new search, starts over).
    /// </summary>
    public class EndlessRecyclerScrollListener : RecyclerView.OnScrollListener
    {
        private readonly LinearLayoutManager _layoutManager;
        private int _totalItemCount;
        private bool _loading;

        /// <summary>Watches the list laid out by <paramref name="layoutManager"/> (the one set on the list).</summary>
        public EndlessRecyclerScrollListener(LinearLayoutManager layoutManager)
        {
            _layoutManager = layoutManager;
        }

        /// <summary>Raised when more items should be loaded.</summary>
        public event EventHandler MoreItemsRequested;

        /// <summary>How close to the end (in rows) the last visible row must come.</summary>
        public int VisibleThreshold { get; set; } = 5;

        /// <summary>The number of items loaded so far; a new value ends the wait for the requested page.</summary>
        public int TotalItemCount
        {
            get => _totalItemCount;
            set
            {
                if (value != _totalItemCount)
                {
                    _loading = false;
                }

                _totalItemCount = value;
            }
        }

        /// <inheritdoc/>
        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            base.OnScrolled(recyclerView, dx, dy);
            if (_loading || dy <= 0)
            {
                return;
            }

            int itemCount = _layoutManager.ItemCount;
            int lastVisible = _layoutManager.FindLastVisibleItemPosition();
            if (itemCount > 0 && lastVisible >= 0 && lastVisible + VisibleThreshold >= itemCount - 1)
            {
                _loading = true;
                MoreItemsRequested?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
