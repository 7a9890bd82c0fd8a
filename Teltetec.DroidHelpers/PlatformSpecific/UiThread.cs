// Part of the replacement for the maker's missing Teltetec.DroidHelpers: UI-thread and current-screen access for the services.
using System;
using Android.Content;
using Android.OS;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;

namespace Teltetec.DroidHelpers.PlatformSpecific
{
    /// <summary>
    /// Runs work on the UI thread and names the context dialogs and screens are started from.
    /// </summary>
    internal static class UiThread
    {
        /// <summary>The activity in front, else the application context.</summary>
        public static Context CurrentContext =>
            Mvx.TryResolve<IMvxAndroidCurrentTopActivity>(out var top) && top.Activity != null && !top.Activity.IsFinishing
                ? top.Activity
                : Android.App.Application.Context;

        /// <summary>Runs the action now when on the UI thread, else posts it to the UI loop.</summary>
        public static void Run(Action action)
        {
            if (Looper.MyLooper() == Looper.MainLooper)
            {
                action();
            }
            else
            {
                new Handler(Looper.MainLooper).Post(action);
            }
        }
    }
}
