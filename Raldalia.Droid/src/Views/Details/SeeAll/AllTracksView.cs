/*
 * An activity listing all tracks in a single-column grid, with dividers between rows and the view
 * model's load-more command passed to the adapter.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;
using Teltetec.DroidHelpers.Controls.RecyclerView;
using Raldalia.Application.ViewModels.Details.SeeAll;
using Raldalia.Droid.Adapters;
using Raldalia.Droid.Views.Base;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace Raldalia.Droid.Views.Details.SeeAll
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AllTracksView : RaldaliaView<AllTracksViewModel>
    {
        private MvxRecyclerView _recycler;

        /// <summary>
        /// The recycler is found by id on first access and cached.
        /// </summary>
        protected MvxRecyclerView Recycler => _recycler ?? (_recycler = FindViewById<MvxRecyclerView>(Resource.Id.recycler));


        public AllTracksView()
            : base(Resource.Layout.view_all_tracks)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Recycler.Adapter = new SeeAllRecyclerAdapter(BindingContext, ViewModel.LoadMoreCommand);
            Recycler.AddItemDecoration(new VerticalRecyclerDividerDecoration(Application.ApplicationContext, Resource.Drawable.divider_track_collection, 0, false, true));
            // With one column, no span lookup is needed, since every item, including a load-more
            // placeholder, already fills its row.
            Recycler.SetLayoutManager(new ExtraSpaceGridLayoutManager(Application.ApplicationContext, 1));
        }
    }
}
