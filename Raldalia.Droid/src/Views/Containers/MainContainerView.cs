/*
 * Runs the app's main container screen, a portrait, full-screen, single-task activity that sends
 * its view model to the home screen. Home navigation runs from OnContentSet and again from
 * OnCreate when HandleRestoredActivity yields true, so both paths may run it. Back presses run the
 * base behaviour first and then fade the background container out.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Teltetec.DroidHelpers.Views.BaseInterfaces;
using Raldalia.Application;
using Raldalia.Droid.ExtensionMethods;
using MvvmCross.Binding.BindingContext;
using System;
using Android.Views.Animations;

namespace Raldalia.Droid.Views.Containers
{
    [Activity(
        Theme = "@style/Themes.Fullscreen",
        ScreenOrientation = ScreenOrientation.Portrait,
        LaunchMode = Android.Content.PM.LaunchMode.SingleTask
        )]
    public class MainContainerView : TeltetecViewBase<MainContainerViewModel>
    {
        public MainContainerView() : base(Resource.Layout.layout_container_main)
        {
        }
        
        public override void OnBackPressed()
        {
            base.OnBackPressed();
            // FindViewById returns null when the current content has no view with this id, so the
            // fade is skipped in that case.
            var v = FindViewById<View>(Resource.Id.container_background);

            // A view whose alpha is already 0 is fully transparent, so it is not animated again.
            if (v != null && v.Alpha > 0.0f)
            {
                v.Animate()
                    .Alpha(0.0f)
                    .SetInterpolator(new DecelerateInterpolator())
                    .SetDuration(250);
            }
        }


        protected override async void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // OnCreate is async void, so the lines after this await run only once the check
            // finishes, after OnCreate has already returned to Android.
            if(await this.HandleRestoredActivity(bundle))
            {
                ViewModel.NavigateToHomeCommand.Execute();
            }
            
            // Lets the layout draw behind the status bar while keeping the system insets stable.
            Window.DecorView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutFullscreen);
            // Passing 0 for both animation resources turns off the enter and exit transition for
            // this activity.
            this.OverridePendingTransition(0,0);
        }

        protected override void OnContentSet()
        {
            base.OnContentSet();
            ViewModel.NavigateToHomeCommand.Execute();
        }
    }
}
