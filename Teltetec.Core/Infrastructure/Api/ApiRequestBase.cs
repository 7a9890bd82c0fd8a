// Replaces the maker's missing Teltetec.Core.Infrastructure.Api.ApiRequestBase (written from its subclasses in Teltetec.Core.Domain.DeltaModule/Raldalia.Core.Domain).
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;

namespace Teltetec.Core.Infrastructure.Api
{
    /// <summary>
    /// What <see cref="Api"/> needs from any request, whatever its response and error types.
    /// </summary>
    internal interface IApiRequest
    {
        string Path { get; }
        HttpMethod Method { get; }
        string Body { get; }
        string ContentType { get; }
        bool IsValid { get; }
        bool UsesClientAuthentication { get; }
        bool UsesUserAuthentication { get; }
        bool IsCachable { get; }
        int RefreshMinutes { get; }
        int ExpiryDays { get; }
        bool IsSuccess(HttpStatusCode code, bool isInNormalSuccessRange);
    }

    /// <summary>
    /// Base of every cloud API request: says where and how to send it, how to read a success and
    /// how to describe a failure as <typeparamref name="TError"/>.
    /// </summary>
    public abstract class ApiRequestBase<TResponse, TError> : IApiRequest where TError : ApiErrorInfo
    {
        /// <summary>Path relative to <see cref="IApiConstants.BaseApiUrl"/>, with any query string.</summary>
        protected abstract string UrlPath { get; }

        /// <summary>HTTP verb; GET unless overridden.</summary>
        protected virtual HttpMethod HttpMethod => HttpMethod.Get;

        /// <summary>Content type of the body from <see cref="BuildRequestBody"/>; null sends JSON.</summary>
        protected virtual string RequestContentType => null;

        /// <summary>Settings for serialising request bodies: nulls left out, ISO dates in UTC.</summary>
        protected JsonSerializerSettings RequestBodySerializationSettings { get; } = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
            DateTimeZoneHandling = DateTimeZoneHandling.Utc
        };

        /// <summary>True when the response may be kept in the cache and served from it.</summary>
        public virtual bool Cachable => false;

        /// <summary>Age in minutes after which a cached response is fetched again.</summary>
        public virtual int CacheRefreshPeriodInMinutes => 60;

        /// <summary>Days after which a cached response is dropped altogether.</summary>
        public virtual int CacheExpiryInDays => 1;

        /// <summary>True when the request may be sent with the app's client credentials (no user needed).</summary>
        protected virtual bool IsClientAuthenticationSupported => false;

        /// <summary>True when the signed-in user's bearer token is sent.</summary>
        public virtual bool IsUserAuthenticatedRequest => true;

        /// <summary>The request body, or null for none.</summary>
        protected virtual string BuildRequestBody() => null;

        /// <summary>False stops the request before anything is sent.</summary>
        protected virtual bool ValidateRequest() => true;

        /// <summary>Turns a successful response into the result.</summary>
        protected abstract TResponse ParseResponse(ApiResponse<string> response);

        /// <summary>Describes a failed response; null lets the API build a generic error.</summary>
        protected virtual TError CreateErrorInfo(ApiResponse<string> apiResponse) => null;

        /// <summary>Decides success; by default any 2xx status.</summary>
        protected virtual bool IsSuccessStatusCode(HttpStatusCode code, bool isInNormalSuccessRange) => isInNormalSuccessRange;

        /// <summary>The result returned when the request fails.</summary>
        public virtual TResponse GetDefaultResponse() => default(TResponse);

        internal TResponse Parse(ApiResponse<string> response) => ParseResponse(response);

        internal TError CreateError(ApiResponse<string> response) => CreateErrorInfo(response);

        string IApiRequest.Path => UrlPath;
        HttpMethod IApiRequest.Method => HttpMethod;
        string IApiRequest.Body => BuildRequestBody();
        string IApiRequest.ContentType => RequestContentType;
        bool IApiRequest.IsValid => ValidateRequest();
        bool IApiRequest.UsesClientAuthentication => IsClientAuthenticationSupported;
        bool IApiRequest.UsesUserAuthentication => IsUserAuthenticatedRequest;
        bool IApiRequest.IsCachable => Cachable;
        int IApiRequest.RefreshMinutes => CacheRefreshPeriodInMinutes;
        int IApiRequest.ExpiryDays => CacheExpiryInDays;
        bool IApiRequest.IsSuccess(HttpStatusCode code, bool isInNormalSuccessRange) => IsSuccessStatusCode(code, isInNormalSuccessRange);
    }

    /// <summary>
    /// A request whose failures are reported as a plain <see cref="ApiErrorInfo"/>.
    /// </summary>
    public abstract class ApiRequestBase<TResponse> : ApiRequestBase<TResponse, ApiErrorInfo>
    {
    }
}
