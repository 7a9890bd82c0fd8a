/*
 * Launcher activity shown while the framework initialises. When initialisation completes, it
 * starts AppStartupView once and finishes itself; being NoHistory, it is not kept on the back
 * stack.
 */
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using Android.App;
using Android.Content.PM;

namespace Raldalia.Droid.Views
{
    [Activity(Name = "raldalia.droid.views.SplashScreen", MainLauncher = true,  Icon = "@mipmap/icon", Theme = "@style/Themes.Splash", NoHistory = true, ScreenOrientation=ScreenOrientation.Portrait)]
    public class SplashScreen : MvxSplashScreenActivity
    {
        private bool _isInitializationComplete;

        public override void InitializationComplete()
        {
            if (!_isInitializationComplete)
            {
                _isInitializationComplete = true;
                StartActivity(typeof(AppStartupView)); 
                Finish();
                // An enter animation of 0 means the new activity appears without one, while the
                // splash leaves with the hold animation.
                OverridePendingTransition(0, Resource.Animation.hold);
            }
        }

        public SplashScreen() : base()
        {
        }
    }
}
