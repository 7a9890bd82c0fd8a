/*
 * Shows search results as one flat list in which each result group is followed by its results.
 * Collection changes rebuild that list before the base handler notifies the view, and ItemCount
 * and GetItem read it. Header rows send taps to GroupClick, result rows send them to ItemClick,
 * and each result's layout is picked from its result type.
 */
using Android.Views;
using Teltetec.Core.Domain.SearchBrowse.Model;
using Teltetec.DroidHelpers.Controls.RecyclerView;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Support.V7.RecyclerView;
using System.Collections.Generic;
using System.Linq;

namespace Raldalia.Droid.Adapters
{
    public class SearchResultRecyclerAdapter : BaseRecyclerAdapter
    {
        /// <summary>
        /// Groups and their results in display order, replaced on each rebuild.
        /// </summary>
        List<object> _flattenedList = new List<object>();

        /// <summary>
        /// Set by the caller; if it is null when header holders are created, those headers get no
        /// command.
        /// </summary>
        public MvxAsyncCommand<SearchResultGroup> GroupClick { get; set; }

        public SearchResultRecyclerAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        public override int ItemCount
        {
            get => _flattenedList.Count;
        }

        protected override int ImageViewId => Resource.Id.imActiveImage;

        public override Android.Support.V7.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var viewBindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            var view = viewBindingContext.BindingInflate(viewType, parent, false);
            var holder = new MvxRecyclerViewHolder(view, viewBindingContext);
            // The command is fixed per holder at creation, which holds because the view type alone
            // separates headers from results.
            holder.Click = viewType == Resource.Layout.recycler_search_item_header ? GroupClick : ItemClick;
            return holder;
        }

        public override object GetItem(int position)
        {
            return _flattenedList[position];
        }

        public override int GetItemViewType(int position)
        {
            // Any entry that is not a SearchResult is a group and gets the header layout.
            if (GetItem(position) is SearchResult searchResult)
            {
                if (searchResult.ResultType == ItemResultType.Artist)
                {
                    return Resource.Layout.recycler_search_item_artist;
                }
                else if (searchResult.ResultType == ItemResultType.SpotifyArtist || searchResult.ResultType == ItemResultType.SpotifyPlaylist)
                {
                    // Spotify artists and playlists share one layout; other non-artist results use
                    // the standard layout.
                    return Resource.Layout.recycler_search_item_spotify_result;
                }

                return Resource.Layout.recycler_search_item_standard;
            }

            return Resource.Layout.recycler_search_item_header;
        }

        protected override void OnItemsSourceCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            _flattenedList = new List<object>();

            // Every item must be a SearchResultGroup and every group item a SearchResult, or the
            // cast throws; a group with two results adds three entries.
            foreach (var group in ItemsSource.Cast<SearchResultGroup>().ToArray())
            {
                _flattenedList.Add(group);
                foreach (SearchResult result in group.Items)
                {
                    _flattenedList.Add(result);
                }
            }

            base.OnItemsSourceCollectionChanged(sender, e);
        }
    }
}
