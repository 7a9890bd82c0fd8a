/*
 * Builds the home screen as alternating rows, where each content group takes a title row at an
 * even position followed by a content row at the next odd position. ItemsSource and collection
 * changes keep a cast copy of the groups, from which GetItem and GetItemViewType derive each row's
 * data and layout. OnCreateViewHolder treats the layout id as the view type and either attaches a
 * nested list wired to the matching HomeViewModel command or hooks a tap on the no-profile or
 * Spotify link panel. A nested adapter swaps in see-all layouts for placeholder entries.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Support.V7.Widget;
using Android.Views;
using Teltetec.Core.Domain.SearchBrowse.Model;
using Teltetec.DroidHelpers.Controls.RecyclerView;
using Raldalia.Application.ViewModels;
using Raldalia.Core.Domain.Views.Model;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platform.Core;

namespace Raldalia.Droid.Adapters
{
    public class HomeContentAdapter : MvxRecyclerAdapter
    {
        /// <summary>
        /// Cached cast of ItemsSource; every position maps to a group by halving.
        /// </summary>
        private List<ContentGroup> _contentGroups = new List<ContentGroup>();

        public HomeContentAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        public override IEnumerable ItemsSource
        {
            get => base.ItemsSource;
            set
            {
                base.ItemsSource = value;
                if (value != null)
                {
                    // A null source leaves the previous groups in place.
                    _contentGroups = value.Cast<ContentGroup>().ToList();
                }
             }
        }

        public override int ItemCount
        {
            // Two rows per group: 3 groups give 6 rows, and positions 4 and 5 belong to the third
            // group.
            get { return _contentGroups.Count * 2; }
        }

        public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var viewBindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            var view = viewBindingContext.BindingInflate(viewType, parent, false);
            var holder = new MvxRecyclerViewHolder(view, viewBindingContext);

            // Assumes the data context is a HomeViewModel; every branch that sets up a nested list
            // or panel reads a command from it.
            var vm = ((IMvxDataConsumer)BindingContext).DataContext as HomeViewModel;

            // Title rows and unlisted layouts fall through with nothing extra attached.
            switch (viewType)
            {
                case Resource.Layout.recycler_home_artists:
                    // The final argument is the command that the nested list sends item taps to.
                    SetupSubView(parent, view, Resource.Id.rvArtists, Resource.Layout.recycler_home_child_artist_grid, true, vm.ArtistMixSelectedCommand);
                    break;
                case Resource.Layout.recycler_home_playlists:
                    SetupSubView(parent, view, Resource.Id.rvPlaylists,
                        Resource.Layout.recycler_home_child_playlist_grid, true, vm.PlaylistSelectedCommand);
                    break;
                case Resource.Layout.recycler_home_play_me:
                    SetupSubView(parent, view, Resource.Id.rvPlayMe, 
                        Resource.Layout.recycler_home_child_artist_grid_layer_image, true, vm.MyMixSelectedCommand);
                    break;
                case Resource.Layout.recycler_home_radio:
                    SetupSubView(parent, view, Resource.Id.rvRadio, 
                        Resource.Layout.recycler_home_child_radio_grid, true, vm.RadioStationSelectedCommand);
                    break;
                case Resource.Layout.recycler_home_browse:
                    // Browse is the only nested list laid out vertically.
                    SetupSubView(parent, view, Resource.Id.rvBrowse, 
                        Resource.Layout.recycler_home_child_artist_grid_layer, false,
                        vm.BrowsableGroupSelectedCommand);
                    break;
                case Resource.Layout.recycler_home_play_me_no_profile:
                    SetupNoProfile(view, vm);
                    break;
                case Resource.Layout.recycler_item_home_spotify_link:
                    SetupSpotifyLink(view,vm);
                    break;
            }

            return holder;
        }

        public override object GetItem(int position)
        {
            // Even positions return the group itself for its title row.
            if (position % 2 == 0)
            {
                return _contentGroups[position / 2];
            }

            // Odd position p belongs to group (p - 1) / 2; for example, position 5 maps to group
            // 2.
            var content = _contentGroups[(position - 1) / 2];

            switch (content.GroupType)
            {
                case ItemResultType.Artist:
                    // Artists and playlists are copied into lists, which the nested adapter's
                    // placeholder checks test for.
                    return content.Artists.ToList();
                case ItemResultType.Playlist:
                    return content.Playlists.ToList();
                case ItemResultType.MyMix:
                    return content.MyMixes;
                case ItemResultType.RadioStation:
                    return content.RadioStations;
                case ItemResultType.BrowsableGroup:
                    return content.BrowsableGroups;
                default:
                    // Other group types bind a null item.
                    return null;
            }
        }

        public override int GetItemViewType(int position)
        {
            var isEven = (position % 2) == 0;
            // This runs for even positions too; for position 0, integer division truncates (-1) /
            // 2 to 0, so group 0 is read.
            var content = _contentGroups[(position - 1) / 2];

            if (isEven)
                return Resource.Layout.recycler_home_title;

            switch (content.GroupType)
            {
                case ItemResultType.Artist:
                    return Resource.Layout.recycler_home_artists;
                case ItemResultType.Playlist:
                    return Resource.Layout.recycler_home_playlists;
                case ItemResultType.MyMix:
                    // A MyMix group with no mixes shows the panel that prompts adding artists
                    // instead of a list.
                    return content.MyMixes == null ? Resource.Layout.recycler_home_play_me_no_profile : Resource.Layout.recycler_home_play_me;
                case ItemResultType.RadioStation:
                    return Resource.Layout.recycler_home_radio;
                case ItemResultType.BrowsableGroup:
                    return Resource.Layout.recycler_home_browse;
            }
            // Reached only when GroupType matches none of the cases above; link groups get the
            // link panel and anything else falls back to the playlists layout.
            if (content is SpotifyAppLinkContentGroup)
            {
                return Resource.Layout.recycler_item_home_spotify_link;
            }
            return Resource.Layout.recycler_home_playlists;
        }

        protected override void OnItemsSourceCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            _contentGroups = ItemsSource.Cast<ContentGroup>().ToList();
            base.OnItemsSourceCollectionChanged(sender, e);
        }

        private void SetupSubView(ViewGroup parent, View view, int subview, int subViewLayout, bool isHorizontal,
            System.Windows.Input.ICommand clickCommand)
        {
            // Layouts lacking the given list view are left as inflated.
            var recyclerView = view.FindViewById<RecyclerView>(subview);

            if (recyclerView != null)
            {
                // Orientation follows isHorizontal, and the false argument keeps items in normal,
                // unreversed order.
                var layoutManager = new ExtraSpaceLinearLayoutManager(parent.Context, isHorizontal ? 
                    LinearLayoutManager.Horizontal : LinearLayoutManager.Vertical, false);

                recyclerView.SetLayoutManager(layoutManager);

                recyclerView.HasFixedSize = true;
                // Each nested list gets its own child adapter, bound to the row layout for that
                // group type and to the tap command.
                recyclerView.SetAdapter(new ChildRecyclerAdapter(BindingContext, subViewLayout, clickCommand));
            }
        }

        private void SetupNoProfile(View view, HomeViewModel vm)
        {
            var layout = view.FindViewById<Android.Widget.FrameLayout>(Resource.Id.laySelect);

            // The handler is attached once, when the holder is created, so a recycled holder keeps
            // its single subscription.
            layout.Click += (sender, e) => {vm.NavigateToAddArtistsCommand.Execute(null); };
        }

        private void SetupSpotifyLink(View view, HomeViewModel vm)
        {
            var layout = view.FindViewById<Android.Widget.FrameLayout>(Resource.Id.laySpotify);

            layout.Click += (sender, e) => { vm.LinkToSpotifyAppCommand.Execute(null); };
        }

        /// <summary>
        /// Nested adapter for one group's items, using a fixed layout except for see-all
        /// placeholders.
        /// </summary>
        private class ChildRecyclerAdapter : BaseRecyclerAdapter
        {
            private int _itemViewType;
            private System.Windows.Input.ICommand _clickCommand;

            public ChildRecyclerAdapter(IMvxAndroidBindingContext bindingContext, int itemViewType, System.Windows.Input.ICommand clickCommand) : base(bindingContext)
            {
                _clickCommand = clickCommand;
                _itemViewType = itemViewType;
            }

            protected override int ImageViewId => Resource.Id.imActiveImage;

            public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var viewBindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
                var view = viewBindingContext.BindingInflate(viewType, parent, false);
                return new MvxRecyclerViewHolder(view, viewBindingContext);
            }

            public override void OnBindViewHolder(ViewHolder holder, int position)
            {
                (holder as MvxRecyclerViewHolder).Click = _clickCommand;
                // The command is reassigned on every bind, before the base bind runs.
                base.OnBindViewHolder(holder, position);
            }

            public override int GetItemViewType(int position)
            {
                // Placeholders are detected only when the source is a typed List of the matching
                // core type; artist and playlist placeholders share one see-all layout, while
                // MyMix placeholders use the layered image one.
                if (ItemsSource is List<Teltetec.Core.Infrastructure.CoreTypes.Artist> artists && artists[position] is ArtistSeeAllPlaceholder)
                {
                    return Resource.Layout.recycler_home_see_all;
                }
                else
                if (ItemsSource is List<Teltetec.Core.Infrastructure.CoreTypes.Playlist> playlists && playlists[position] is PlaylistSeeAllPlaceholder)
                {
                    return Resource.Layout.recycler_home_see_all;
                }
                else
                if (ItemsSource is List<Teltetec.Core.Infrastructure.CoreTypes.MyMix> playMes && playMes[position] is PlayMeSeeAllPlaceholder)
                {
                    return Resource.Layout.recycler_home_see_all_layer_image;
                }
                return _itemViewType;
            }
        }

        /// <summary>
        /// Item decoration that adds left spacing to every item and top spacing to later items.
        /// </summary>
        private class GridLayoutSpacer : RecyclerView.ItemDecoration
        {
            private int _spaceSize;

            public GridLayoutSpacer(Android.Content.Context context)
            {
                // Density is truncated to an integer before multiplying, so a density of 2.75
                // gives 2 * 8 = 16 pixels.
                _spaceSize = (int) context.Resources.DisplayMetrics.Density * 8;
            }

            public override void GetItemOffsets(Android.Graphics.Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
            {
                // Only items at adapter position 2 or later get top spacing; positions 0 and 1,
                // and views with no position (-1), get none.
                if (parent.GetChildAdapterPosition(view) > 1)
                {
                    outRect.Top = _spaceSize;
                }
                outRect.Left = _spaceSize;
            }
        }
    }
}
