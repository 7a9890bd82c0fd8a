// Replaces the maker's missing Teltetec.DroidHelpers.Support.Constants.
namespace Teltetec.DroidHelpers.Support
{
    /// <summary>
    /// Shared timings of the screen transitions.
    /// </summary>
    public static class Constants
    {
        /// <summary>Duration of page and backdrop animations, in milliseconds.</summary>
        public const long PageAnimationTime = 300;
    }
}
