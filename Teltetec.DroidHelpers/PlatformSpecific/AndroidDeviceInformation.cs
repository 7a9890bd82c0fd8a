// Replaces the maker's missing Teltetec.DroidHelpers.PlatformSpecific.AndroidDeviceInformation.
using System;
using System.Globalization;
using System.IO;
using Teltetec.Core.Infrastructure.Environment;

namespace Teltetec.DroidHelpers.PlatformSpecific
{
    /// <summary>
    /// <see cref="IDeviceInformation"/> of the phone: its language setting and an installation id kept in the app's
    /// data folder (<c>RALDALIA_DATA_DIR</c>, by default the user's local application data).
    /// </summary>
    public class AndroidDeviceInformation : IDeviceInformation
    {
        private static readonly object _lock = new object();
        private static string _uniqueIdentifier;

        /// <summary>The phone's language as a culture name, e.g. "en-GB" ("en" when none is set).</summary>
        public string Language => string.IsNullOrEmpty(CultureInfo.CurrentUICulture.Name) ? "en" : CultureInfo.CurrentUICulture.Name;

        /// <summary>The language as Android writes locales, e.g. "en_GB" or "zh_CN_#Hans".</summary>
        public string LanguageVariant
        {
            get
            {
                var culture = CultureInfo.CurrentUICulture;
                if (string.IsNullOrEmpty(culture.Name))
                {
                    return "en";
                }

                // "zh-Hans-CN" -> "zh_CN_#Hans"; "en-GB" -> "en_GB".
                var parts = culture.Name.Split('-');
                string script = parts.Length > 2 && parts[1].Length == 4 ? parts[1] : null;
                string region = parts.Length > 1 && parts[parts.Length - 1].Length != 4 ? parts[parts.Length - 1] : null;
                return parts[0] + (region != null ? "_" + region : string.Empty) + (script != null ? (region != null ? "_#" : "__#") + script : string.Empty);
            }
        }

        /// <inheritdoc/>
        public Platform Platform => Platform.Android;

        /// <summary>A random id made on first use and kept, so it stays the same for this installation.</summary>
        public string UniqueIdentifier
        {
            get
            {
                lock (_lock)
                {
                    return _uniqueIdentifier ?? (_uniqueIdentifier = LoadOrCreateIdentifier());
                }
            }
        }

        private static string LoadOrCreateIdentifier()
        {
            var root = System.Environment.GetEnvironmentVariable("RALDALIA_DATA_DIR");
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Raldalia");
            }

            var path = Path.Combine(root, "installation_id");
            try
            {
                if (File.Exists(path) && File.ReadAllText(path).Trim() is string existing && existing.Length > 0)
                {
                    return existing;
                }

                Directory.CreateDirectory(root);
                var id = Guid.NewGuid().ToString("N");
                File.WriteAllText(path, id);
                return id;
            }
            catch (IOException)
            {
                // Without a writable data folder the id lasts for this run only.
                return Guid.NewGuid().ToString("N");
            }
            catch (UnauthorizedAccessException)
            {
                return Guid.NewGuid().ToString("N");
            }
        }
    }
}
