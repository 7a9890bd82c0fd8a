/*
 * A back-stacked fragment that shows all playlists in a two-column grid in the content frame. As
 * in AllAlbumsView, the load-more placeholder spans the full width.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.Widget;
using Teltetec.DroidHelpers.Controls.RecyclerView;
using Raldalia.Application.ViewModels.Details.SeeAll;
using Raldalia.Droid.Adapters;
using Raldalia.Droid.Views.Base;
using Android.Content.PM;
using Android.Views;

namespace Raldalia.Droid.Views.Details.SeeAll
{
    public class AllPlaylistsView : RaldaliaRecyclerFragment<AllPlaylistsViewModel>
    {
        public AllPlaylistsView() : base(Resource.Layout.view_all_playlists, Resource.Id.recycler)
        {
        }

        public override int ContainerId { get; } = Resource.Id.contentFrame;
        public override bool AddToBackStack { get; } = true;

        protected override void OnContentSet(View view)
        {
            base.OnContentSet(view);

            // If ViewModel is not yet set, a null command is passed to the adapter instead of the
            // view model's load-more command.
            var adapter = new SeeAllRecyclerAdapter(BindingContext, ViewModel?.LoadMoreCommand);
            Recycler.Adapter = adapter;

            var manager = new ExtraSpaceGridLayoutManager(Context, 2);
            // The span lookup shares this adapter instance, so it checks the same items the grid
            // shows.
            manager.SetSpanSizeLookup(new AlbumsViewSpanSizeLookup { Adapter = adapter });
            Recycler.SetLayoutManager(manager);

        }
    }
}
