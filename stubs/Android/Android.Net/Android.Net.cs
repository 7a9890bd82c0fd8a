// Plain stand-in for Android's Android.Net.Uri and Android.Provider.Settings (the Android host cannot run here).
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Net
{
    /// <summary>An immutable URI reference.</summary>
    public sealed class Uri : Java.Lang.Object
    {
        private readonly string _text;
        private Uri(string text) { _text = text; }

        /// <summary>Parses a URI string (never fails, as on Android).</summary>
        public static Uri Parse(string uriString) => new Uri(uriString ?? string.Empty);

        /// <summary>The scheme before the first ':' (null when none).</summary>
        public string Scheme => _text.IndexOf(':') > 0 ? _text.Substring(0, _text.IndexOf(':')) : null;

        /// <inheritdoc/>
        public override string ToString() => _text;
    }
}

namespace Android.Provider
{
    /// <summary>System settings. Values come from the environment: RALDALIA_SETTING_&lt;name&gt; (e.g. RALDALIA_SETTING_airplane_mode_on=1).</summary>
    public static class Settings
    {
        /// <summary>Action of the Wi-Fi settings screen.</summary>
        public const string ActionWifiSettings = "android.settings.WIFI_SETTINGS";
        /// <summary>Action of the airplane-mode settings screen.</summary>
        public const string ActionAirplaneModeSettings = "android.settings.AIRPLANE_MODE_SETTINGS";

        private static int Read(string name, int def) =>
            int.TryParse(global::System.Environment.GetEnvironmentVariable("RALDALIA_SETTING_" + name), out var value) ? value : def;

        /// <summary>Global settings.</summary>
        public static class Global
        {
            /// <summary>Reads an integer setting.</summary>
            public static int GetInt(ContentResolver cr, string name, int def) => Read(name, def);
        }

        /// <summary>Secure settings.</summary>
        public static class Secure
        {
            /// <summary>Reads an integer setting.</summary>
            public static int GetInt(ContentResolver cr, string name, int def) => Read(name, def);
        }

        /// <summary>System settings.</summary>
        public static class System
        {
            /// <summary>Reads an integer setting.</summary>
            public static int GetInt(ContentResolver cr, string name, int def) => Read(name, def);
        }
    }
}
