// Replaces the maker's missing Teltetec.DroidHelpers.Support.Device (device-capability flags).
using Android.OS;
using Android.Provider;

namespace Teltetec.DroidHelpers.Support
{
    /// <summary>
    /// What the phone can afford to show: blurred backdrops and animations.
    /// </summary>
    public static class Device
    {
        private static bool? _blurringEnabled;
        private static bool? _animationsEnabled;

        /// <summary>
        /// Whether blurred backdrops are drawn (API 17 and later have the blur support); otherwise screens dim instead.
        /// Can be set to override the default.
        /// </summary>
        public static bool BlurringEnabled
        {
            get => _blurringEnabled ?? (int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.JellyBeanMr1;
            set => _blurringEnabled = value;
        }

        /// <summary>
        /// Whether the user leaves system animations on (the animator duration scale setting is not 0).
        /// Can be set to override the default.
        /// </summary>
        public static bool AnimationsEnabled
        {
            get => _animationsEnabled ?? Settings.Global.GetInt(Android.App.Application.Context.ContentResolver, "animator_duration_scale", 1) != 0;
            set => _animationsEnabled = value;
        }
    }
}
