// Replaces the maker's missing Teltetec.Core.Infrastructure.Environment interfaces: IDeviceInformation,
// IClientInformation and Platform (implemented by the platform layer).
namespace Teltetec.Core.Infrastructure.Environment
{
    /// <summary>
    /// Operating system the app runs on.
    /// </summary>
    public enum Platform
    {
        /// <summary>Not known.</summary>
        Unknown,
        /// <summary>Android.</summary>
        Android,
        /// <summary>iOS.</summary>
        iOS
    }

    /// <summary>
    /// Facts about the phone.
    /// </summary>
    public interface IDeviceInformation
    {
        /// <summary>The user's language as a culture name, e.g. "en-GB".</summary>
        string Language { get; }

        /// <summary>The language setting as the platform names it (may carry a script or region variant).</summary>
        string LanguageVariant { get; }

        /// <summary>The phone's operating system.</summary>
        Platform Platform { get; }

        /// <summary>A stable id for this installation on this phone.</summary>
        string UniqueIdentifier { get; }
    }

    /// <summary>
    /// Facts about the app.
    /// </summary>
    public interface IClientInformation
    {
        /// <summary>The app's name, e.g. "Raldalia".</summary>
        string AppName { get; }

        /// <summary>The app's version text.</summary>
        string Version { get; }
    }
}
