/*
 * Lets an activity detect that it is being recreated from saved state, and clears out its restored
 * fragments. The "restore" flag is written by ApplicationCallbacks.OnActivitySaveInstanceState.
 * When a bundle carries it, HandleRestoredActivity waits for startup initialisation, removes the
 * fragments and runs that removal at once. It then tells any fragments still listed that implement
 * IRaldaliaFragment that the mini player is hidden. It returns true in that case and false for a
 * null or unflagged bundle.
 */
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Raldalia.Application.Services;
using Raldalia.Droid.Views.Base;
using MvvmCross.Platform;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace Raldalia.Droid.ExtensionMethods
{
    public static class ActivityExtensions
    {
        public async static Task<bool> HandleRestoredActivity(this AppCompatActivity activity, Bundle bundle)
        {
            if(bundle?.GetBoolean("restore", false) ?? false)
            {

                await Mvx.Resolve<IStartupWorkflow>().EnsureInitialised();

                var ft = activity.SupportFragmentManager.BeginTransaction();
                // Falls back to an empty list when Fragments is null, so the loop does nothing.
                foreach(var frag in activity.SupportFragmentManager?.Fragments ?? new List<Android.Support.V4.App.Fragment>())
                {
                    if(frag != null)
                    {
                        ft.Remove(frag);
                    }
                }
                ft.CommitAllowingStateLoss();
                // Runs the queued removal immediately rather than later on the main thread, so the
                // Fragments list read below already reflects it.
                activity.SupportFragmentManager?.ExecutePendingTransactions();

                if (activity.SupportFragmentManager?.Fragments != null)
                { 
                    foreach ( var frag in activity.SupportFragmentManager?.Fragments?
                        .Where( fr => fr is IRaldaliaFragment).Cast<IRaldaliaFragment>().ToArray() )
                    {
                        frag?.OnMiniPlayerVisibilityChanged(false);
                    }
                }

                return true;
            }

            return false;
        }
    }
}
