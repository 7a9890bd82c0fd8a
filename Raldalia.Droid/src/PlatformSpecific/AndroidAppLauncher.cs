/*
 * Opens a URI through an Android view intent started by the MvvmCross task helper. It returns true
 * only when some activity can handle the URI. When none can and the caller asks for it, a store
 * page is opened for the known package.
 */
using Android.Content;
using Raldalia.Application.Services;
using MvvmCross.Platform.Droid.Platform;

namespace Raldalia.Droid.PlatformSpecific
{
    public class AndroidAppLauncher : MvxAndroidTask, IAppLauncher
    {
        /// <summary>
        /// Returns false whenever no handler is found, even if a store page was opened instead.
        /// </summary>
        public bool OpenUri(string str, bool openStoreIfNotFound = false)
        {
            try
            {
                var uri = Android.Net.Uri.Parse(str);
                var intent = new Intent(Android.Content.Intent.ActionView, uri);

                // A null result means no installed activity handles this URI, so starting the
                // intent would fail.
                if (intent.ResolveActivity(Android.App.Application.Context.PackageManager) == null)
                {
                    if (openStoreIfNotFound)
                    {
                        string packageId = null;

                        // Only URIs starting with "spotify:" (case-insensitive) map to a store
                        // package. Any other unresolved URI just returns false.
                        if (str.StartsWith("spotify:", System.StringComparison.OrdinalIgnoreCase))
                        {
                            packageId = "com.spotify.music";
                        }

                        if (packageId != null)
                        {
                            var storeIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + packageId));
                            StartActivity(storeIntent);
                        }
                    }

                    return false;
                }

                StartActivity(intent);

                return true;
            }
            catch (Java.Lang.RuntimeException)
            {
                // handle case where there is no Spotify client
                return false;
            }
        }
    }
}
