/*
 * Drives a details screen list in which every content group takes two consecutive rows: an even
 * position shows the group's see-all row and the next odd position shows its content. The groups
 * are cached in a list whenever ItemsSource is set or its collection changes, and ItemCount,
 * GetItem and GetItemViewType all index into that cache. GetItemViewType picks a layout from the
 * group's subclass or GroupType. OnCreateViewHolder wires that layout's click command and, for
 * list layouts, a nested horizontal or vertical RecyclerView through SetupSubView, while GetItem
 * supplies each row's binding data.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Android.Support.V7.Widget;
using Android.Views;
using Teltetec.Core.Domain.SearchBrowse.Model;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.DroidHelpers.Controls.RecyclerView;
using Raldalia.Application.ViewModels.Details;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace Raldalia.Droid.Adapters
{
    public class DetailsRecyclerAdapter : MvxRecyclerAdapter
    {
        /// <summary>
        /// Set once the PlayMeProfileDataRow handling in OnBindViewHolder has run for a matching
        /// holder, and never reset afterwards.
        /// </summary>
        private bool _profileRecyclerDecoratorAdded;
        /// <summary>
        /// Snapshot of ItemsSource as ContentGroups: index g holds the group shown at positions 2g
        /// and 2g + 1. It starts empty, so ItemCount is 0 before any source is set.
        /// </summary>
        private List<ContentGroup> _contentGroups = new List<ContentGroup>();

        public DetailsRecyclerAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }


        public override System.Collections.IEnumerable ItemsSource { get => base.ItemsSource;
            set
            {
                base.ItemsSource = value;
                if (value != null)
                {
                    // The cache is built eagerly so that ItemCount and GetItem can index by
                    // position without re-enumerating the source; Cast throws if any item is not a
                    // ContentGroup.
                    _contentGroups = value.Cast<ContentGroup>().ToList();
                }
            }
        }

        public override int ItemCount
        {
            // Two rows per group. For example, 3 groups give 6 rows: positions 0, 2 and 4 are
            // see-all rows, and 1, 3 and 5 are content rows.
            get => _contentGroups.Count * 2;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(
            ViewGroup parent,
            int viewType)
        {
            // A fresh binding context per holder lets BindingInflate attach bindings that are
            // rebound to whichever row item the holder shows.
            MvxAndroidBindingContext bindingContext =
                new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            View root = bindingContext.BindingInflate(
                viewType,
                parent,
                false);
            // The adapter's DataContext must be a DetailsViewModelBase; otherwise viewModel is
            // null and reading its commands below throws a NullReferenceException.
            DetailsViewModelBase viewModel = this.BindingContext.DataContext as DetailsViewModelBase;

            // ArtistDetailsSeeMoreRow rows get no click command; every other layout defaults to
            // ItemSelectedCommand, which the switch below may replace.
            var holder = new MvxRecyclerViewHolder(root, bindingContext)
            {
                Click = viewType == Resource.Layout.ArtistDetailsSeeMoreRow
                    ? null
                    : viewModel.ItemSelectedCommand,
            };

            switch (viewType)
            {
                case Resource.Layout.SeeAllRow:
                    {
                        // On an ArtistDetailsViewModel the see-all row uses
                        // NavigateToSeeMoreCommand; other view models keep ItemSelectedCommand.
                        if (viewModel is ArtistDetailsViewModel)
                        {
                            holder.Click = (viewModel as ArtistDetailsViewModel).NavigateToSeeMoreCommand;
                        }

                        break;
                    }
                // List layouts host a nested RecyclerView. The arguments give its view id, the
                // child row layout, the orientation (albums and tracks vertical, artists and
                // playlists horizontal) and the command for taps on child rows.
                case Resource.Layout.AlbumsRow:
                    SetupSubView(
                        parent,
                        root,
                        Resource.Id.SeeAllAlbumsRecyclerView,
                        Resource.Layout.AlbumRow,
                        false,
                        viewModel.AlbumSelectedCommand);
                    break;
                case Resource.Layout.VideosRow:
                    SetupSubView(
                        parent,
                        root,
                        Resource.Id.SeeAllTracksRecyclerView,
                        Resource.Layout.SongRow,
                        false,
                        viewModel.TrackSelectedCommand);
                    break;
                case Resource.Layout.ArtistsRow:
                    SetupSubView(
                        parent,
                        root,
                        Resource.Id.SeeAllArtistsRecyclerView,
                        Resource.Layout.ArtistSquareCircleRow,
                        true,
                        viewModel.ArtistSelectedCommand);
                    break;
                case Resource.Layout.PlaylistsRow:
                    SetupSubView(
                        parent,
                        root,
                        Resource.Id.SeeAllPlaylistsRecyclerView,
                        Resource.Layout.PlaylistsColRow,
                        true,
                        viewModel.PlaylistSelectedCommand);
                    break;
                case Resource.Layout.PlayMeProfileDataRow:
                    // The profile row's nested list gets a MusicProfileGenreRecyclerAdapter that
                    // shares this adapter's binding context, rather than a ChildRecyclerAdapter.
                    RecyclerView subList =
                        root.FindViewById<RecyclerView>(Resource.Id.PlayMeProfileDataSeeAllRecyclerView);
                    subList.SetAdapter(
                        new MusicProfileGenreRecyclerAdapter(
                            BindingContext,
                            false));

                    break;
            }

            return holder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Base binding runs first, so the holder's DataContext is already the item from
            // GetItem when the checks below read it.
            base.OnBindViewHolder(holder, position);

            // The work below happens at most once per adapter, and only for PlayMeProfileDataRow
            // holders.
            if (_profileRecyclerDecoratorAdded || holder.ItemViewType != Resource.Layout.PlayMeProfileDataRow)
            {
                return;
            }

            MvxRecyclerViewHolder mvxHolder = holder as MvxRecyclerViewHolder;

            // For a holder of another class, mvxHolder is null and the null-conditional makes the
            // test false.
            if (mvxHolder?.DataContext is PlayMeDescriptionContentGroup)
            {
                RecyclerView subList =
                    (mvxHolder).ItemView.FindViewById<RecyclerView>(Resource.Id.PlayMeProfileDataSeeAllRecyclerView);

                // The flag is set only when the data context is a PlayMeDescriptionContentGroup,
                // so a profile row bound with other data leaves it false.
                _profileRecyclerDecoratorAdded = true;
            }
        }

        public override object GetItem(int position)
        {
            // Even positions bind the group itself; for example, position 4 returns group 2.
            if (position % 2 == 0)
            {
                return _contentGroups[position / 2];
            }
            else
            {
                // Odd positions map back to the same group; for example, position 5 gives (5 - 1)
                // / 2 = 2.
                ContentGroup group     = _contentGroups[(position - 1) / 2];
                // Artist, PlayMe and radio detail groups are returned whole, and because these
                // checks run first, those subclasses never reach the GroupType switch.
                ArtistDetailsContentGroup artistGroup = group as ArtistDetailsContentGroup;
                if (artistGroup != null)
                {
                    return artistGroup;
                }

                PlayMeDescriptionContentGroup playMeContentGroup = group as PlayMeDescriptionContentGroup;
                if (playMeContentGroup != null)
                {
                    return playMeContentGroup;
                }

                RadioDetailsContentGroup radioGroup = group as RadioDetailsContentGroup;
                if (radioGroup != null)
                {
                    return radioGroup;
                }

                // Other groups expose one of their lists as a new List. Artist and playlist lists
                // are capped at their first 10 entries, while recent plays and songs are passed in
                // full.
                switch (@group.GroupType)
                {
                    case ItemResultType.Song:
                    case ItemResultType.RelatedArtist:
                        return @group.Artists.Take(10).ToList();
                    case ItemResultType.Playlist:
                        return @group.Playlists.Take(10).ToList();
                    case ItemResultType.Album:
                    case ItemResultType.Track:
                    case ItemResultType.LastActivity:
                        return @group.RecentPlays.ToList();
                    case ItemResultType.Radio:
                        return @group.Songs.ToList();
                }
            }

            // Reached for odd positions whose GroupType has no case above, so such content rows
            // bind to null.
            return null;
        }

        public override int GetItemViewType(int position)
        {
            var isSeeAll = position % 2 == 0;

            // For odd positions, (position - 1) / 2 is the group index GetItem uses; even
            // positions return before the group is consulted. Position 0 gives -1 / 2 = 0 in C#,
            // so the index stays in range.
            var group = _contentGroups[(position - 1) / 2];

            if (isSeeAll)
            {
                return Resource.Layout.SeeAllRow;
            }

            // Detail group subclasses are checked before GroupType, and each has its own layout.
            if (group is ArtistDetailsContentGroup)
            {
                return Resource.Layout.ArtistDetailsSeeMoreRow;
            }

            if (group is RadioDetailsContentGroup)
            {
                return Resource.Layout.RadioDetailsRow;
            }

            if (group is PlayMeDescriptionContentGroup)
            {
                return Resource.Layout.PlayMeContentGroupRow;
            }

            switch (group.GroupType)
            {
                case ItemResultType.Album:
                case ItemResultType.Track:
                case ItemResultType.LastActivity:
                    // The first item decides the layout for the whole section; an empty group
                    // uses the song list. Albums get the vertical album list.
                    if (group.RecentPlays.Any() && ((group.RecentPlays[0] as ServiceContent)).Type == "album")
                    {
                        return Resource.Layout.AlbumsRow;
                    }

                    return Resource.Layout.VideosRow;

                // Radio groups always use the vertical song list, which matches the Songs list
                // that GetItem returns.
                case ItemResultType.Radio:
                    return Resource.Layout.VideosRow;


                // Song and RelatedArtist groups use the horizontal artist strip, which matches the
                // artist list that GetItem returns.
                case ItemResultType.Song:
                case ItemResultType.RelatedArtist:
                    return Resource.Layout.ArtistsRow;

                case ItemResultType.Playlist:
                    // A playlist group whose first entry has Type "album" switches to the vertical
                    // album list; an empty group keeps the horizontal playlist strip.
                    if (group.Playlists.Any() && group.Playlists[0].Type == "album")
                    {
                        return Resource.Layout.AlbumsRow;
                    }

                    return Resource.Layout.PlaylistsRow;
            }

            // GroupTypes without a case fall back to the playlist layout.
            return Resource.Layout.PlaylistsRow;
        }

        protected override void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The cache is rebuilt before the base handler raises change notifications, so
            // ItemCount and GetItem already reflect the new source when the RecyclerView queries
            // them.
            _contentGroups = ItemsSource.Cast<ContentGroup>().ToList();

            base.OnItemsSourceCollectionChanged(sender, e);
        }

        private void SetupSubView(
            ViewGroup parent,
            View view,
            int subview,
            int subViewLayout,
            bool isHorizontal,
            ICommand clickCommand)
        {
            // Nothing is configured when the inflated layout lacks the given view id.
            RecyclerView recyclerView = view.FindViewById<RecyclerView>(subview);

            if (recyclerView != null)
            {
                // The value 1 is LinearLayoutManager's vertical orientation, and reverseLayout is
                // false.
                LinearLayoutManager linearLayoutManager =
                    new LinearLayoutManager(parent.Context, isHorizontal ? LinearLayoutManager.Horizontal : 1, false);
                recyclerView.SetLayoutManager(linearLayoutManager);
                recyclerView.HasFixedSize = true;
                // Child rows all use subViewLayout and run clickCommand when tapped.
                recyclerView.SetAdapter(new ChildRecyclerAdapter(BindingContext, subViewLayout, clickCommand));

                // Only vertical lists get the horizontal divider between rows.
                if (!isHorizontal)
                {
                    recyclerView.AddItemDecoration(
                        new VerticalRecyclerDividerDecoration(
                            view.Context,
                            Resource.Drawable.HorizontalDivider,
                            0,
                            true,
                            true));
                }
            }
        }

        /// <summary>
        /// Single-layout adapter for the nested lists: every position reports the layout id given
        /// at construction, and each bound holder gets the same click command.
        /// </summary>
        private class ChildRecyclerAdapter : MvxRecyclerAdapter
        {
            int _itemViewType;

            private ICommand _clickCommand;

            public ChildRecyclerAdapter(IMvxAndroidBindingContext bindingContext,int itemViewType, ICommand clickCommand) : base(bindingContext)
            {
                _clickCommand = clickCommand;
                _itemViewType = itemViewType;
            }

            public override
                RecyclerView.ViewHolder OnCreateViewHolder(
                    ViewGroup parent,
                    int viewType)
            {
                MvxAndroidBindingContext
                    bindingContext =
                        new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);

                var root = bindingContext.BindingInflate(
                    viewType,
                    parent,
                    false);

                return new MvxRecyclerViewHolder(root, bindingContext);
            }

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                MvxRecyclerViewHolder mvxHolder = holder as MvxRecyclerViewHolder;

                // Click is reassigned on every bind, before base binding. A holder of another
                // class would make mvxHolder null and throw here.
                mvxHolder.Click = _clickCommand;

                base.OnBindViewHolder(holder, position);
            }

            public override int GetItemViewType(int position)
            {
                return _itemViewType;
            }
        }
    }
}
