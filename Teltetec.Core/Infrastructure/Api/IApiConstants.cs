// Replaces the maker's missing Teltetec.Core.Infrastructure.Api.IApiConstants (implemented by Raldalia.Application ApiConstantsBase).
namespace Teltetec.Core.Infrastructure.Api
{
    /// <summary>
    /// Where the cloud API is and the app's client credentials for it.
    /// </summary>
    public interface IApiConstants
    {
        /// <summary>Root address of the API, without a trailing slash.</summary>
        string BaseApiUrl { get; }

        /// <summary>The app's client id.</summary>
        string ClientId { get; }

        /// <summary>The app's client secret.</summary>
        string ClientSecret { get; }
    }
}
