/*
 * A playlist details activity that shares the album screen's layout. It differs from
 * AlbumDetailsView only in passing false to the track adapter and in using the one-pixel divider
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
    public class PlaylistDetailsView : DetailsViewBase<PlaylistDetailsViewModel>
    {
        public PlaylistDetailsView()
            : base(Resource.Layout.view_playlist_details)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Recycler.Adapter = new PlaylistTracksRecyclerAdapter(BindingContext, ViewModel, false);
            Recycler.AddItemDecoration(new VerticalRecyclerDividerDecoration(Recycler.Context, Resource.Drawable.divider_1px, 0, false, false));
        }
    }
}
