// Replaces the maker's missing Teltetec.Core.Infrastructure.Api.ApiError (members as switched on in Teltetec.Core.Domain.DeltaModule/Raldalia.Application).
namespace Teltetec.Core.Infrastructure.Api
{
    /// <summary>
    /// Kinds of API failure.
    /// </summary>
    public enum ApiError
    {
        /// <summary>No error.</summary>
        None,
        /// <summary>Not known.</summary>
        Unknown,
        /// <summary>The user is not (or no longer) signed in.</summary>
        Unauthenicated,
        /// <summary>The response could not be read.</summary>
        BadResponse,
        /// <summary>No network, or the server could not be reached.</summary>
        Offline,
        /// <summary>The server did not answer in time.</summary>
        Timeout,
        /// <summary>The service is unavailable.</summary>
        ServiceError,
        /// <summary>The device clock is too far from the server's.</summary>
        DeviceDateIncorrect,
        /// <summary>The response had a content type that cannot be read.</summary>
        ContentTypeUnexpected,
        /// <summary>An unexpected exception while making the request.</summary>
        Exception,
        /// <summary>A response with no body where one was needed.</summary>
        Empty,
        /// <summary>The server answered with a failure status.</summary>
        RequestFailed
    }
}
