/*
 * Home screen fragment showing a recycler list in the primary section container. It is not added
 * to the back stack, and its adapter uses the fragment's binding context. When the mini player
 * appears or disappears, it listens for exactly one layout change. If the list was scrolled, it
 * then smoothly scrolls by the mini player's height so the visible content keeps pace with the
 * shift.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Raldalia.Application.ViewModels;
using Raldalia.Droid.Adapters;
using Raldalia.Droid.Views.Base;
using Android.Animation;
using Android.Util;
using Android.Widget;
using Raldalia.Application.ViewModels.Player;
using Teltetec.DroidHelpers.Extensions;
using Raldalia.Droid.Styles;
using MvvmCross.Binding.Droid.BindingContext;

namespace Raldalia.Droid.Views
{
    public class HomeView : RaldaliaRecyclerFragment<HomeViewModel>
    {
        public HomeView() : base(Resource.Layout.HomeView, Resource.Id.HomeListView)
        {
        }

        public override int ContainerId => Resource.Id.PrimarySectionContainer;
        public override bool AddToBackStack => false;

        protected override void OnContentSet(Android.Views.View view)
        {
            base.OnContentSet(view);

            // The adapter is set after base.OnContentSet, which is where Recycler becomes
            // available to use.
            Recycler.Adapter = new HomeContentAdapter((IMvxAndroidBindingContext)BindingContext);
        }

        protected override void OnMiniPlayerVisibilityChanged(bool isVisible)
        {
            // The handler is attached before the base call, so the layout change that follows the
            // visibility update is caught.
            View.LayoutChange += OnMiniPlayerLayoutUpdated;

            base.OnMiniPlayerVisibilityChanged(isVisible);
        }

        private void OnMiniPlayerLayoutUpdated(object sender, Android.Views.View.LayoutChangeEventArgs e)
        {
            // The handler detaches itself first, so it runs once per visibility change and
            // handlers do not pile up.
            View.LayoutChange -= OnMiniPlayerLayoutUpdated;

            // If the user is scrolling, smoothly transition the content by the same amount
            // that the mini player will shift the recycler view
            if (Recycler.ScrollY > 0)
            {
                // The mini player height is given in dp and converted to pixels before scrolling.
                Recycler.SmoothScrollBy(0, Dimension.MiniPlayerHeight.DpToPixels());
            }
        }
    }
}
