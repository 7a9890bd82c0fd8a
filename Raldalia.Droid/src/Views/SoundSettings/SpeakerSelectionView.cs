/*
 * Shows the speaker selection list in a portrait, full-screen activity and separates its rows with
 * a divider drawn from the product_divider drawable. The divider decoration is added in
 * OnContentSet, and the home container is reported as MiniPlayerAdjustingView.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Teltetec.DroidHelpers.Controls.RecyclerView;
using Raldalia.Application.ViewModels.SoundSettings;
using Raldalia.Droid.Views.Base;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace Raldalia.Droid.Views.SoundSettings
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SpeakerSelectionView : RaldaliaView<SpeakerSelectionViewModel>
    {
        public SpeakerSelectionView() : base(Resource.Layout.SpeakerSelectionView) { }

        protected override View MiniPlayerAdjustingView => FindViewById(Resource.Id.homeContainer);

        protected override void OnContentSet()
        {
            // Adds one decoration each time OnContentSet runs. The decoration is built on the
            // application context, and the value 22 is passed through unchanged.
            Recycler.AddItemDecoration(new VerticalRecyclerDividerDecoration(Application.ApplicationContext, Resource.Drawable.product_divider, 22));
        }

        MvxRecyclerView _recycler;
        protected MvxRecyclerView Recycler => _recycler ?? (_recycler = FindViewById<MvxRecyclerView>(Resource.Id.recycler));
    }
}
