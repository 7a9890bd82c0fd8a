// Plain stand-in for Android's Android.Content.PM (package manager, manifest enums) (the Android host cannot run here).
using System;
using System.Collections.Generic;

namespace Android.Content.PM
{
    /// <summary>Screen orientations of an activity.</summary>
    public enum ScreenOrientation
    {
        Unspecified = -1, Landscape = 0, Portrait = 1
    }

    /// <summary>Activity launch modes.</summary>
    public enum LaunchMode
    {
        Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3
    }

    /// <summary>Flags of package queries.</summary>
    [Flags]
    public enum PackageInfoFlags
    {
        MatchDefaultOnly = 0x10000
    }

    /// <summary>What resolved an intent.</summary>
    public sealed class ResolveInfo : Java.Lang.Object
    {
        internal ResolveInfo(string name) { Name = name; }
        /// <summary>The handling component or action.</summary>
        public string Name { get; }
    }

    /// <summary>Answers which components handle intents: the app's own activities, the system settings screens, and
    /// VIEW intents for the URI schemes in <see cref="InstalledSchemes"/> (RALDALIA_APPS adds the schemes of further installed
    /// apps, comma-separated, e.g. "spotify").</summary>
    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        /// <summary>URI schemes some installed app can view.</summary>
        public ISet<string> InstalledSchemes { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "http", "https", "market", "mailto", "tel" };

        private PackageManager()
        {
            InstalledSchemes.UnionWith((Environment.GetEnvironmentVariable("RALDALIA_APPS") ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
        }

        /// <summary>Resolves an intent to its handler, or null when nothing handles it.</summary>
        public ResolveInfo ResolveActivity(Intent intent, PackageInfoFlags flags)
        {
            if (intent.ComponentType != null)
            {
                return typeof(Android.App.Activity).IsAssignableFrom(intent.ComponentType) ? new ResolveInfo(intent.ComponentType.FullName) : null;
            }
            if (intent.ExternalResult != null || (intent.Action ?? string.Empty).StartsWith("android.settings.", StringComparison.Ordinal))
            {
                return new ResolveInfo(intent.Action);
            }
            if (intent.Action == Intent.ActionView && intent.Data != null && InstalledSchemes.Contains(intent.Data.Scheme ?? string.Empty))
            {
                return new ResolveInfo(intent.Data.Scheme);
            }
            return null;
        }
    }
}
