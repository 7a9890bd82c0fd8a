/*
 * Registers one ApplicationCallbacks instance for activity lifecycle and component memory
 * callbacks across the whole process. ApplicationCallbacks keeps a background flag. A trim-memory
 * level of 20 or more sets it and calls ISuspendResumeService.OnSuspend. The next resumed activity
 * clears it, makes sure MvvmCross setup has run and calls OnResume. It also writes the "restore"
 * flag into every saved activity state, which HandleRestoredActivity reads.
 * LinkerPleaseIncludeThisStuff contains code that references ICommand and EnhancedEditText event
 * members.
 */
using System;
using System.Reactive;
using System.Windows.Input;

using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using MvvmCross.Platform;
using MvvmCross.Droid.Platform;
using MvvmCross.Droid.Views;
using Android.Text;
using Teltetec.DroidHelpers.Controls;
using Teltetec.Core.Infrastructure.Logging;
using Raldalia.Application.Services;
using Teltetec.Core.Infrastructure.Utilities;

namespace Raldalia.Droid
{
    [Android.App.Application(Name = "raldalia.droid.MainApplication" )]
    public class MainApplication : Android.App.Application
    {
        /// <summary>
        /// Kept in a field so that OnTerminate unregisters the same instance that OnCreate
        /// registered.
        /// </summary>
        ApplicationCallbacks _lifeCycleCallback;

        /// <summary>
        /// The handle and ownership constructor lets the Xamarin runtime create the managed wrapper
        /// for the Java application object.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transfer)
          : base(handle, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            _lifeCycleCallback = new ApplicationCallbacks(ApplicationContext);
            RegisterActivityLifecycleCallbacks(_lifeCycleCallback);
            RegisterComponentCallbacks(_lifeCycleCallback);
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(_lifeCycleCallback);
            UnregisterComponentCallbacks(_lifeCycleCallback);
        }
    }

    public class LinkerPleaseIncludeThisStuff
    {
        public void Include(ICommand command)
        {
            command.CanExecuteChanged += (s, e) =>
            {
                if (command.CanExecute(null))
                {
                    command.Execute(null);
                }
            };
        }
        public void Include(EnhancedEditText editText)
        {
            editText.AfterTextChanged += (sender, e) =>
            {

            };
        }
    }

    public class ApplicationCallbacks : Java.Lang.Object, Android.Content.IComponentCallbacks2, Android.App.Application.IActivityLifecycleCallbacks
    {
        private Context _applicationContext;
        /// <summary>
        /// Starts false. Only OnTrimMemory sets it and only OnActivityResumed clears it, so each
        /// suspend is followed by at most one resume. Repeated trims while backgrounded do not
        /// suspend again.
        /// </summary>
        private bool _isInBackground;

        public ApplicationCallbacks(Context applicationContext)
        {
            _applicationContext = applicationContext;
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {

        }

        public void OnActivityDestroyed(Activity activity)
        {

        }

        public void OnActivityPaused(Activity activity)
        {

        }

        public void OnActivityResumed(Activity activity)
        {
            // Ordinary switches between activities do nothing here. Only a resume after a suspend
            // reaches the service.
            if (_isInBackground)
            {
                try
                {
                    // Cleared before the calls below, so if they throw, the flag stays false and
                    // the next resume does not retry.
                    _isInBackground = false;
                    Logger.Debug($"LifeCycleCallbacks:OnActivityResumed");
                    // Makes sure MvvmCross setup has run before the service is resolved from its
                    // container.
                    MvxAndroidSetupSingleton.EnsureSingletonAvailable(_applicationContext).EnsureInitialized();
                    Mvx.Resolve<ISuspendResumeService>().OnResume();
                }
                catch (Exception e)
                {
                    Logger.Debug($"Failed to LifeCycleCallbacks:OnActivityResumed: {e}");
                }
            }
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
            // Every activity's saved state gets this flag, and HandleRestoredActivity looks for it
            // when the activity is recreated.
            outState.PutBoolean("restore", true);
        }

        public void OnActivityStarted(Activity activity)
        {

        }

        public void OnActivityStopped(Activity activity)
        {
           
        }

        public void OnConfigurationChanged(Configuration newConfig)
        {

        }

        public void OnLowMemory()
        {

        }

        public void OnTrimMemory([GeneratedEnum]TrimMemory level)
        {
            // For example, level 20 or 40 while in the foreground triggers a suspend. Level 5 or
            // 15 is ignored, as is any level once the app is already marked backgrounded.
            if ((int)level >= 20 && !_isInBackground)
            {
                try
                { 
                    // Set before resolving the service, so a failed suspend still counts as
                    // suspended and the next resume calls OnResume.
                    _isInBackground = true;
                    Logger.Debug($"LifeCycleCallbacks:OnTrimMemory");
                    Mvx.Resolve<ISuspendResumeService>().OnSuspend();
                }
                catch(Exception e)
                {
                    Logger.Debug($"Failed to LifeCycleCallbacks:OnTrimMemory: {e}");
                }
            }
        }
    }
}
