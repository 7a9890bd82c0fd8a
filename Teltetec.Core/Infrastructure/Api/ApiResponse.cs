// Replaces the maker's missing Teltetec.Core.Infrastructure.Api.ApiResponse<T>.
using System.Net;

namespace Teltetec.Core.Infrastructure.Api
{
    /// <summary>
    /// A response as received from the cloud: the body, the raw body and the status code.
    /// </summary>
    public class ApiResponse<T>
    {
        /// <summary>Creates a response.</summary>
        public ApiResponse(T result, string responseBody, HttpStatusCode statusCode, string contentType = null)
        {
            Result = result;
            ResponseBody = responseBody;
            StatusCode = statusCode;
            ContentType = contentType;
        }

        /// <summary>The body (for string responses the same text as <see cref="ResponseBody"/>).</summary>
        public T Result { get; }

        /// <summary>The raw body text.</summary>
        public string ResponseBody { get; }

        /// <summary>The HTTP status code.</summary>
        public HttpStatusCode StatusCode { get; }

        /// <summary>The media type of the body, if the server gave one.</summary>
        public string ContentType { get; }
    }
}
