/*
 * Shows all albums in a two-column grid activity. Its adapter can run the view model's load-more
 * command, and the load-more placeholder spans both columns.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Teltetec.DroidHelpers.Controls.RecyclerView;
using Raldalia.Application.ViewModels.Details.SeeAll;
using Raldalia.Droid.Adapters;
using Raldalia.Droid.Views.Base;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace Raldalia.Droid.Views.Details.SeeAll
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AllAlbumsView : RaldaliaView<AllAlbumsViewModel>
    {
        private MvxRecyclerView _recycler;

        /// <summary>
        /// The recycler is found by id on first access and cached.
        /// </summary>
        protected MvxRecyclerView Recycler => _recycler ?? (_recycler = FindViewById<MvxRecyclerView>(Resource.Id.recycler));


        public AllAlbumsView()
            : base(Resource.Layout.view_all_albums)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            var adapter = new SeeAllRecyclerAdapter(BindingContext, ViewModel.LoadMoreCommand);
            Recycler.Adapter = adapter;

            var manager = new ExtraSpaceGridLayoutManager(Application.ApplicationContext, 2);
            // The lookup reads items from this same adapter instance, so its span choices match
            // what the recycler shows. Its full-width value of 2 equals this span count.
            manager.SetSpanSizeLookup(new AlbumsViewSpanSizeLookup { Adapter = adapter });
            Recycler.SetLayoutManager(manager);
        }
    }
}
