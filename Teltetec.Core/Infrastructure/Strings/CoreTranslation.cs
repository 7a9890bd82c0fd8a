// Replaces the maker's missing Teltetec.Core.Infrastructure.Strings.IStringLoader and CoreTranslation.
namespace Teltetec.Core.Infrastructure.Strings
{
    /// <summary>
    /// Looks up the app's translated strings (the platform supplies them from its resources).
    /// </summary>
    public interface IStringLoader
    {
        /// <summary>The text for <paramref name="key"/>, or null when there is none.</summary>
        string GetString(string key);
    }

    /// <summary>
    /// Translated strings for the core libraries.
    /// </summary>
    public static class CoreTranslation
    {
        /// <summary>The loader strings come from; set at start-up.</summary>
        public static IStringLoader StringLoader { get; set; }

        /// <summary>The text for <paramref name="key"/>; the key itself when there is no text.</summary>
        public static string Get(string key) => StringLoader?.GetString(key) ?? key;
    }
}
