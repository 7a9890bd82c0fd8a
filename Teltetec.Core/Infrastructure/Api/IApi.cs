// Replaces the maker's missing Teltetec.Core.Infrastructure.Api.IApi (call shapes from Teltetec.Core.Domain.DeltaModule/Raldalia.Application/Raldalia.Core.Domain).
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Teltetec.Core.Infrastructure.Api
{
    /// <summary>
    /// Sends requests to the maker's cloud API.
    /// </summary>
    public interface IApi
    {
        /// <summary>
        /// Builds a <typeparamref name="TRequest"/>, lets <paramref name="by"/> fill it in, sends it and
        /// returns the parsed result, or the request's default response on failure.
        /// </summary>
        Task<TResponse> MakeRequest<TRequest, TResponse>(Action<TRequest> by = null, CancellationToken cancellationToken = default(CancellationToken))
            where TRequest : ApiRequestBase<TResponse, ApiErrorInfo>, new();

        /// <summary>
        /// As the two-type form, and reports a failure to <paramref name="onError"/> before returning
        /// the default response.
        /// </summary>
        Task<TResponse> MakeRequest<TRequest, TResponse, TError>(Action<TRequest> by = null, Action<TError> onError = null, CancellationToken cancellationToken = default(CancellationToken))
            where TRequest : ApiRequestBase<TResponse, TError>, new()
            where TError : ApiErrorInfo;

        /// <summary>
        /// Sends a request that needs no setting up, reporting a failure to <paramref name="onError"/>.
        /// </summary>
        Task<TResponse> MakeRequest<TRequest, TResponse, TError>(Action<TError> onError)
            where TRequest : ApiRequestBase<TResponse, TError>, new()
            where TError : ApiErrorInfo;

        /// <summary>
        /// Refreshes the user's access token in the background with the stored refresh token.
        /// </summary>
        void RequestTokenRefresh();
    }
}
