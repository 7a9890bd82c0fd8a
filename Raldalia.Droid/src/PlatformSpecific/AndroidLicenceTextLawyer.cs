/*
 * Loads the licenses HTML as text from the app's bundled licenses.html asset. On any exception it
 * logs the message and returns null instead of throwing.
 */
using System;
using System.IO;
using Android.Content.Res;
using Teltetec.Core.Infrastructure.Logging;
using Raldalia.Core.Domain.About;

namespace Raldalia.Droid.PlatformSpecific
{
    public class AndroidLicenceTextLawyer : ILicenseTextLawyer
    {
        public string LoadLicenseTextHtml()
        {
            try
            {
                string result = null;
                // Both the asset stream and the reader are disposed when reading ends, even if
                // ReadToEnd throws.
                using (Stream stream = Android.App.Application.Context.Assets.Open("licenses.html"))
                using (var sr = new StreamReader(stream))
                {
                    result = sr.ReadToEnd();
                }

                return result;
            }
            catch (Exception ex)
            {
                Logger.Error($"Exception loading license text from licenses.html.gz: {ex.Message}");
                return null;
            }
        }
    }
}
