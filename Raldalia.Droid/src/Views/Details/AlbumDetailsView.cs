/*
 * An album details activity built on the shared details base. After base.OnCreate has run the
 * toolbar setup, it fills the recycler with the playlist track adapter and adds a divider drawable
 * between rows.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Teltetec.DroidHelpers.Controls.RecyclerView;
using Raldalia.Application.ViewModels.Details;
using Raldalia.Droid.Adapters;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace Raldalia.Droid.Views.Details
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AlbumDetailsView : DetailsViewBase<AlbumDetailsViewModel>
    {
        public AlbumDetailsView()
            : base(Resource.Layout.view_playlist_details)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // This runs after base.OnCreate so that the layout lookup behind Recycler comes first.
            // The adapter gets the view model directly as well as the binding context.
            Recycler.Adapter = new PlaylistTracksRecyclerAdapter(BindingContext, ViewModel, true);
            Recycler.AddItemDecoration(new VerticalRecyclerDividerDecoration(Recycler.Context, Resource.Drawable.divider_track_collection, 0, false, false));
        }
    }
}
