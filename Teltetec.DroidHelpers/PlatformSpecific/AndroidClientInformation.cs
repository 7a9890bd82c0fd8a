// Replaces the maker's missing Teltetec.DroidHelpers.PlatformSpecific.AndroidClientInformation.
using System;
using System.IO;
using System.Xml.Linq;
using Teltetec.Core.Infrastructure.Environment;

namespace Teltetec.DroidHelpers.PlatformSpecific
{
    /// <summary>
    /// <see cref="IClientInformation"/> of the app: the given name and the installed package's version name.
    /// </summary>
    public class AndroidClientInformation : IClientInformation
    {
        private readonly Lazy<string> _version;

        /// <summary>Creates the information for the app called <paramref name="appName"/>.</summary>
        public AndroidClientInformation(string appName)
        {
            AppName = appName;
            _version = new Lazy<string>(ReadVersionName);
        }

        /// <inheritdoc/>
        public string AppName { get; }

        /// <summary>The version name of the installed package (e.g. "1.0").</summary>
        public string Version => _version.Value;

        /// <summary>
        /// The android:versionName of the app's manifest (Properties/AndroidManifest.xml beside the program; on a
        /// phone PackageManager.GetPackageInfo gives it), else the app assembly's version.
        /// </summary>
        private static string ReadVersionName()
        {
            var manifest = Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml");
            if (File.Exists(manifest))
            {
                XNamespace android = "http://schemas.android.com/apk/res/android";
                var name = (string)XDocument.Load(manifest).Root?.Attribute(android + "versionName");
                if (!string.IsNullOrEmpty(name))
                {
                    return name;
                }
            }

            return Android.App.Application.Context.GetType().Assembly.GetName().Version?.ToString();
        }
    }
}
