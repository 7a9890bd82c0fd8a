// Replaces the maker's missing Teltetec.Core.Infrastructure.Api.ApiErrorInfo and ApiErrorInfo<TReason>.
using System.Net;

namespace Teltetec.Core.Infrastructure.Api
{
    /// <summary>
    /// Describes why a request failed.
    /// </summary>
    public class ApiErrorInfo
    {
        /// <summary>The kind of failure.</summary>
        public ApiError Error { get; set; }

        /// <summary>The HTTP status, when a response arrived.</summary>
        public HttpStatusCode? StatusCode { get; set; }

        /// <summary>Text for logs.</summary>
        public override string ToString() => StatusCode.HasValue ? $"{Error} ({(int)StatusCode.Value})" : Error.ToString();
    }

    /// <summary>
    /// An error with a request-specific reason.
    /// </summary>
    public class ApiErrorInfo<TReason> : ApiErrorInfo
    {
        /// <summary>Used by the API when it builds an error itself; the reason stays default.</summary>
        protected ApiErrorInfo()
        {
        }

        /// <summary>An error with a reason.</summary>
        public ApiErrorInfo(TReason error)
        {
            Error = error;
        }

        /// <summary>An error with a reason and the response it came from, for diagnosis.</summary>
        public ApiErrorInfo(TReason error, ApiResponse<string> response) : this(error)
        {
            Response = response;
            StatusCode = response?.StatusCode;
        }

        /// <summary>The request-specific reason.</summary>
        public new TReason Error { get; }

        /// <summary>The failed response, when kept.</summary>
        public ApiResponse<string> Response { get; }

        /// <summary>Text for logs.</summary>
        public override string ToString() => $"{Error} / {base.ToString()}";
    }
}
