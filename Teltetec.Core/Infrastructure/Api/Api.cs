// Replaces the maker's missing Teltetec.Core.Infrastructure.Api.Api: sends the request classes to the
// cloud over HTTP (auth headers, token refresh, response cache, error mapping, events).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Reactive.Linq;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Teltetec.Core.Infrastructure.Authentication;
using Teltetec.Core.Infrastructure.Authentication.AuthHeader;
using Teltetec.Core.Infrastructure.Caching;
using Teltetec.Core.Infrastructure.Environment;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using Teltetec.Core.Infrastructure.Utilities.Time;

namespace Teltetec.Core.Infrastructure.Api
{
    /// <summary>
    /// Sends API requests: builds them through <see cref="IApiRequestFactory"/>, sends them to
    /// <c>BaseApiUrl/UrlPath</c> with the user's bearer token or the app's client credentials,
    /// refreshes the user's token when it has expired or is refused, serves cachable requests from the
    /// cache, and reports failures as <see cref="ApiErrorInfo"/>.
    /// </summary>
    public class Api : IApi
    {
        /// <summary>
        /// Each round trip gets this limit through a token source linked to the caller's token in
        /// TransmitAsync. When the limit fires but the caller's token has not, the exchange reports
        /// ApiError.Timeout instead of throwing.
        /// </summary>
        private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(30);
        /// <summary>
        /// Classify blames the device clock for a 401 or 403 only when the server's Date header is
        /// further than this from local UTC. For example, a server 7 minutes ahead gives
        /// DeviceDateIncorrect, while 3 minutes ahead gives Unauthenicated.
        /// </summary>
        private static readonly TimeSpan ClockSkewLimit = TimeSpan.FromMinutes(5);
        /// <summary>
        /// Because this is static, only one token refresh runs at a time across every Api instance.
        /// RefreshAsync waits on it and releases it in its finally block.
        /// </summary>
        private static readonly SemaphoreSlim RefreshLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Holds one HttpClient per concrete factory type. It is shared by all Api instances and
        /// filled lazily, under a lock, by the Client property.
        /// </summary>
        private static readonly Dictionary<Type, HttpClient> Clients = new Dictionary<Type, HttpClient>();
        /// <summary>
        /// Holds the last refresh token the server refused. While the stored token still equals it,
        /// RefreshAsync returns Rejected without calling the network, so
        /// TokenCouldNotBeRefreshedEvent is raised once per token.
        /// </summary>
        private static string _rejectedRefreshToken;

        private readonly IApiConstants _apiConstants;
        private readonly IApiRequestFactory _requestFactory;
        private readonly IAuthFactory _authFactory;
        private readonly IUserCredentialsRepository _credentialsRepository;
        private readonly ICacheManager _cacheManager;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly INetworkInformation _networkInformation;
        private readonly IServerTimeRepository _serverTimeRepository;

        /// <summary>
        /// Only Refreshed makes SendAsync reread credentials or retry. NoToken, Rejected and
        /// Unavailable all let it carry on with the credentials it already has.
        /// </summary>
        private enum RefreshOutcome { Refreshed, NoToken, Rejected, Unavailable }

        /// <summary>What one round trip produced: a response, or the failure that stopped it.</summary>
        private sealed class Exchange
        {
            /// <summary>
            /// TransmitAsync sets Response and ServerDate whenever any HTTP answer arrived,
            /// whatever its status, and sets only Failure when none did. Callers tell the two cases
            /// apart by testing Response for null.
            /// </summary>
            public ApiResponse<string> Response;
            public ApiError Failure;
            public DateTimeOffset? ServerDate;
        }

        /// <summary>A response kept in the cache for a cachable request.</summary>
        public class CachedApiResponse
        {
            /// <summary>The body.</summary>
            public string Body { get; set; }
            /// <summary>The status code.</summary>
            public int StatusCode { get; set; }
            /// <summary>The media type.</summary>
            public string ContentType { get; set; }
            /// <summary>When it was received.</summary>
            public DateTimeOffset FetchedAt { get; set; }
        }

        /// <summary>Creates the API with its dependencies (all resolved from IoC).</summary>
        public Api(IApiConstants apiConstants, IApiRequestFactory requestFactory, IAuthFactory authFactory,
            IUserCredentialsRepository credentialsRepository, ICacheManager cacheManager, IHttpClientFactory httpClientFactory,
            INetworkInformation networkInformation, IServerTimeRepository serverTimeRepository)
        {
            _apiConstants = apiConstants;
            _requestFactory = requestFactory;
            _authFactory = authFactory;
            _credentialsRepository = credentialsRepository;
            _cacheManager = cacheManager;
            _httpClientFactory = httpClientFactory;
            _networkInformation = networkInformation;
            _serverTimeRepository = serverTimeRepository;
        }

        /// <inheritdoc />
        public Task<TResponse> MakeRequest<TRequest, TResponse>(Action<TRequest> by = null, CancellationToken cancellationToken = default(CancellationToken))
            where TRequest : ApiRequestBase<TResponse, ApiErrorInfo>, new()
        {
            // This overload uses ApiErrorInfo as the error type and passes no error callback, so a
            // failure is only logged and the request's default response comes back.
            return MakeRequest<TRequest, TResponse, ApiErrorInfo>(by, null, cancellationToken);
        }

        /// <inheritdoc />
        public Task<TResponse> MakeRequest<TRequest, TResponse, TError>(Action<TError> onError)
            where TRequest : ApiRequestBase<TResponse, TError>, new()
            where TError : ApiErrorInfo
        {
            // This overload takes only an error callback; the request keeps its factory-made
            // values and the call cannot be cancelled.
            return MakeRequest<TRequest, TResponse, TError>(null, onError, default(CancellationToken));
        }

        /// <inheritdoc />
        public async Task<TResponse> MakeRequest<TRequest, TResponse, TError>(Action<TRequest> by = null, Action<TError> onError = null, CancellationToken cancellationToken = default(CancellationToken))
            where TRequest : ApiRequestBase<TResponse, TError>, new()
            where TError : ApiErrorInfo
        {
            // Cancellation is checked before anything is built and ends in an exception. Every
            // other failure in this method ends in the request's default response instead.
            if (cancellationToken.IsCancellationRequested)
            {
                throw new TaskCanceledException("Request cancelled before it was sent");
            }

            // The caller's customisation runs before validation and before the cache key is built,
            // so both see the caller's values.
            var request = _requestFactory.Create<TRequest>();
            by?.Invoke(request);
            IApiRequest details = request;
            var name = request.GetType().Name;

            // An invalid request is never sent, and onError is not called for it.
            if (!details.IsValid)
            {
                Logger.Warning($"{name} failed validation and was not sent");
                return request.GetDefaultResponse();
            }

            var url = CombineUrl(details.Path);
            string cacheKey = null;
            CachedApiResponse cached = null;
            if (details.IsCachable)
            {
                // The key holds the HTTP method and the full URL but not the body, so two POSTs to
                // the same URL with different bodies share one entry.
                cacheKey = $"api_{details.Method.Method}_{url}";
                cached = await ReadCachedAsync(cacheKey).ConfigureAwait(false);
                // For example, with RefreshMinutes 10, an entry fetched 4 minutes ago is returned
                // without any network call. An entry fetched 12 minutes ago goes to the network
                // but stays in cached as a fallback. An entry that no longer parses is never
                // treated as fresh.
                if (cached != null && DateTimeOffset.UtcNow - cached.FetchedAt < TimeSpan.FromMinutes(details.RefreshMinutes)
                    && TryParse(request, ToResponse(cached), out var fresh, out _))
                {
                    Logger.Debug($"{name} served from the cache");
                    return fresh;
                }
            }

            // Passing true lets SendAsync refresh an expired or refused user token and retry once.
            var exchange = await SendAsync(details, url, cancellationToken, true).ConfigureAwait(false);
            var response = exchange.Response;
            // A null response means a transport failure such as a timeout or being offline. An
            // HTTP error status still arrives as a response.
            if (response == null)
            {
                // No answer at all: a cached copy, however old, is better than nothing.
                if (cached != null && TryParse(request, ToResponse(cached), out var stale, out _))
                {
                    Logger.Debug($"{name} failed ({exchange.Failure}); served the cached copy");
                    return stale;
                }
                // The status is null here because no response arrived.
                return Fail(request, onError, NewError<TError>(exchange.Failure, null), name);
            }

            var code = (int)response.StatusCode;
            // The request gets the status and the default 2xx verdict, so it may accept other
            // statuses or reject some 2xx ones. For example, 204 has a default verdict of true.
            if (details.IsSuccess(response.StatusCode, code >= 200 && code <= 299))
            {
                // Only a body that parsed is written to the cache, and it is written with the
                // request's ExpiryDays.
                if (TryParse(request, response, out var result, out var parseError))
                {
                    if (cacheKey != null)
                    {
                        await WriteCachedAsync(cacheKey, response, details.ExpiryDays).ConfigureAwait(false);
                    }
                    return result;
                }
                // The status was accepted but the body could not be read; the error kind comes
                // from TryParse (Empty, ContentTypeUnexpected or BadResponse).
                return Fail(request, onError, NewError<TError>(parseError, response.StatusCode), name);
            }

            TError error = null;
            try
            {
                // The request's own error description comes first. If it throws, the exception is
                // logged and the generic error built below is used instead.
                error = request.CreateError(response);
            }
            catch (Exception ex)
            {
                Logger.Error($"{name} could not describe its error: {ex}");
            }
            var kind = Classify(response.StatusCode, exchange.ServerDate);
            // NewError can itself return null when TError lacks a parameterless constructor, so
            // error may still be null after this line.
            error = error ?? NewError<TError>(kind, response.StatusCode);
            if (error != null)
            {
                // A status the request already set is kept, and a kind is filled in only when the
                // request left Error as None. Assignments here go through ApiErrorInfo's own Error
                // and StatusCode, since TError is only known as ApiErrorInfo.
                error.StatusCode = error.StatusCode ?? response.StatusCode;
                if (error.Error == ApiError.None)
                {
                    error.Error = kind;
                }
            }
            return Fail(request, onError, error, name);
        }

        /// <inheritdoc />
        public void RequestTokenRefresh()
        {
            // Runs without waiting for the result; exceptions are only logged. Passing null skips
            // RefreshAsync's check for credentials already renewed by someone else, so it
            // refreshes whenever a refresh token exists that was not rejected before.
            Task.Run(() => RefreshAsync(null)).AndLogExceptions();
        }

        /// <summary>
        /// Logs the failure, calls onError only with a non-null error, and returns the request's
        /// default response, so API failures reach the caller as that value rather than as an
        /// exception.
        /// </summary>
        private TResponse Fail<TResponse, TError>(ApiRequestBase<TResponse, TError> request, Action<TError> onError, TError error, string name)
            where TError : ApiErrorInfo
        {
            Logger.Warning($"{name} failed: {error}");
            if (error != null)
            {
                onError?.Invoke(error);
            }
            return request.GetDefaultResponse();
        }

        /// <summary>
        /// Sends the request, with the auth it asks for; on a refused user token, refreshes it once
        /// and tries again.
        /// </summary>
        private async Task<Exchange> SendAsync(IApiRequest request, string url, CancellationToken cancellationToken, bool allowRefresh)
        {
            // Attempt 0 is the first send. The attempt == 0 condition below allows at most one
            // retry after a refused token, so the loop always ends.
            for (var attempt = 0; ; attempt++)
            {
                AuthenticationHeaderValue auth = null;
                UserCredentials credentials = null;
                if (request.UsesUserAuthentication)
                {
                    // Expired credentials are refreshed before sending when that is allowed. They
                    // are read again afterwards because RefreshAsync saves the new ones to the
                    // repository rather than returning them.
                    credentials = await _credentialsRepository.GetCredentialsAsync().ConfigureAwait(false);
                    if (credentials != null && credentials.IsExpired && allowRefresh
                        && await RefreshAsync(credentials).ConfigureAwait(false) == RefreshOutcome.Refreshed)
                    {
                        credentials = await _credentialsRepository.GetCredentialsAsync().ConfigureAwait(false);
                    }
                    // User auth is used only when there is a non-empty access token; otherwise
                    // client credentials are tried if the request accepts them.
                    if (!string.IsNullOrEmpty(credentials?.AccessToken))
                    {
                        auth = _authFactory.CreateUserAuth(credentials);
                    }
                }
                if (auth == null && request.UsesClientAuthentication)
                {
                    auth = _authFactory.CreateClientAuth(_apiConstants.ClientId, _apiConstants.ClientSecret);
                }
                // A request that needs a user but got no header of either kind throws. A request
                // that uses neither kind of auth is sent with no Authorization header.
                if (auth == null && request.UsesUserAuthentication)
                {
                    throw new AuthenticationFailureException($"{request.GetType().Name} needs a signed-in user");
                }

                // A retry happens only on 401, only when a user token was present, only on the
                // first attempt with refresh allowed, and only when the refresh actually produced
                // new credentials. A 403 is never retried.
                var exchange = await TransmitAsync(request, url, auth, cancellationToken).ConfigureAwait(false);
                if (exchange.Response?.StatusCode == HttpStatusCode.Unauthorized && credentials?.AccessToken != null
                    && allowRefresh && attempt == 0
                    && await RefreshAsync(credentials).ConfigureAwait(false) == RefreshOutcome.Refreshed)
                {
                    continue;
                }
                return exchange;
            }
        }

        private async Task<Exchange> TransmitAsync(IApiRequest request, string url, AuthenticationHeaderValue auth, CancellationToken cancellationToken)
        {
            // Both the message and the linked token source are disposed once the round trip ends.
            // The linked source merges the caller's token with the timeout.
            using (var message = new HttpRequestMessage(request.Method, url))
            using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                var body = request.Body;
                if (body != null)
                {
                    // The body is sent as UTF-8, with application/json as its content type when
                    // the request names none.
                    message.Content = new StringContent(body, Encoding.UTF8);
                    message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(request.ContentType ?? "application/json");
                }
                message.Headers.Authorization = auth;
                message.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // The timer covers both the send and the reading of the body, since both use
                // timeout.Token.
                timeout.CancelAfter(RequestTimeout);
                var stopwatch = Stopwatch.StartNew();
                try
                {
                    using (var response = await Client.SendAsync(message, timeout.Token).ConfigureAwait(false))
                    {
                        var text = await response.Content.ReadAsStringAsync(timeout.Token).ConfigureAwait(false);
                        // The server time is learned and the event is raised for every response,
                        // whatever its status.
                        LearnServerTime(response.Headers.Date);
                        EventBus.EventBus.Raise(new ApiResponseReceivedEvent(request.Method.Method, url, response.StatusCode, stopwatch.Elapsed));
                        return new Exchange
                        {
                            Response = new ApiResponse<string>(text, text, response.StatusCode, response.Content.Headers.ContentType?.MediaType),
                            ServerDate = response.Headers.Date
                        };
                    }
                }
                catch (OperationCanceledException ex)
                {
                    // If the caller's token is set, the caller cancelled and the exception
                    // propagates. Otherwise the linked timeout fired, and this becomes
                    // ApiError.Timeout.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        throw new TaskCanceledException("Request cancelled", ex, cancellationToken);
                    }
                    Logger.Warning($"{request.Method.Method} {url} timed out");
                    return new Exchange { Failure = ApiError.Timeout };
                }
                catch (HttpRequestException ex)
                {
                    Logger.Warning($"{request.Method.Method} {url} failed: {ex.Message}");
                    // Only HttpRequestException is turned into a failure kind; other exceptions
                    // propagate out of MakeRequest.
                    return new Exchange { Failure = ClassifyTransportFailure(ex) };
                }
            }
        }

        /// <summary>
        /// The checks run in order: a TLS authentication failure first, then device connectivity,
        /// then socket codes. For example, ConnectionRefused while connected gives ServiceError.
        /// </summary>
        private ApiError ClassifyTransportFailure(HttpRequestException ex)
        {
            if (ex.InnerException is AuthenticationException)
            {
                // Certificates fail to validate when the device clock is far off.
                return ApiError.DeviceDateIncorrect;
            }
            if (!_networkInformation.IsConnected)
            {
                return ApiError.Offline;
            }
            var socketError = (ex.InnerException as SocketException)?.SocketErrorCode;
            return socketError == SocketError.HostNotFound || socketError == SocketError.NetworkUnreachable
                || socketError == SocketError.HostUnreachable || socketError == SocketError.TryAgain
                ? ApiError.Offline
                : ApiError.ServiceError;
        }

        /// <summary>
        /// For example, 404 or 500 gives RequestFailed, 503 gives ServiceError, and 401 with no
        /// Date header gives Unauthenicated.
        /// </summary>
        private static ApiError Classify(HttpStatusCode status, DateTimeOffset? serverDate)
        {
            if (status == HttpStatusCode.Unauthorized || status == HttpStatusCode.Forbidden)
            {
                var skewed = serverDate.HasValue && (serverDate.Value - DateTimeOffset.UtcNow).Duration() > ClockSkewLimit;
                return skewed ? ApiError.DeviceDateIncorrect : ApiError.Unauthenicated;
            }
            return status == HttpStatusCode.ServiceUnavailable ? ApiError.ServiceError : ApiError.RequestFailed;
        }

        /// <summary>
        /// Exchanges the stored refresh token for new credentials. One refresh runs at a time; callers
        /// that find the token already changed by another refresh take that. When the server refuses
        /// the refresh token, <see cref="TokenCouldNotBeRefreshedEvent"/> is raised (once per token).
        /// </summary>
        /// <param name="used">The credentials that failed, or null to refresh regardless.</param>
        private async Task<RefreshOutcome> RefreshAsync(UserCredentials used)
        {
            // The event is raised in finally after the lock is released, so its handlers run
            // without holding RefreshLock.
            var raise = false;
            await RefreshLock.WaitAsync().ConfigureAwait(false);
            try
            {
                // Credentials are reread under the lock because a refresh that held it just before
                // may have saved new ones.
                var current = await _credentialsRepository.GetCredentialsAsync().ConfigureAwait(false);
                if (string.IsNullOrEmpty(current?.RefreshToken))
                {
                    return RefreshOutcome.NoToken;
                }
                // This detects a refresh already made by another caller: the token differs from
                // the one that failed and has not expired, so no network call is made. The check
                // is skipped when used is null.
                if (used != null && current.AccessToken != used.AccessToken && !current.IsExpired)
                {
                    return RefreshOutcome.Refreshed;
                }
                if (current.RefreshToken == _rejectedRefreshToken)
                {
                    return RefreshOutcome.Rejected;
                }

                var request = new RefreshTokenApiRequest { RefreshToken = current.RefreshToken };
                IApiRequest details = request;
                // allowRefresh is false so this send never enters RefreshAsync again; RefreshLock
                // is not reentrant, so a nested wait would block forever. Passing
                // CancellationToken.None means no single caller can cancel the shared refresh.
                var exchange = await SendAsync(details, CombineUrl(details.Path), CancellationToken.None, false).ConfigureAwait(false);
                var response = exchange.Response;
                var code = (int?)response?.StatusCode;
                // With no answer, a 5xx, or 429, the token is not marked rejected and can be tried
                // again later. The null check comes first because comparing a null code always
                // yields false.
                if (response == null || code >= 500 || code == 429)
                {
                    Logger.Warning($"Token refresh not possible now: {(response == null ? exchange.Failure.ToString() : code.ToString())}");
                    return RefreshOutcome.Unavailable;
                }
                if (details.IsSuccess(response.StatusCode, code >= 200 && code <= 299)
                    && TryParse(request, response, out var fresh, out _) && !string.IsNullOrEmpty(fresh?.AccessToken))
                {
                    // When the server leaves out the id or the refresh token, the current ones are
                    // kept so the saved credentials stay complete.
                    fresh.Id = fresh.Id ?? current.Id;
                    fresh.RefreshToken = fresh.RefreshToken ?? current.RefreshToken;
                    await _credentialsRepository.SaveCredentialsAsync(fresh).ConfigureAwait(false);
                    Logger.Info("Access token refreshed");
                    return RefreshOutcome.Refreshed;
                }

                // Any other answer is taken as a refusal and marks this token rejected. Examples
                // are 400, 401, or a 2xx without an access token.
                Logger.Warning($"Token refresh refused ({code})");
                _rejectedRefreshToken = current.RefreshToken;
                raise = true;
                return RefreshOutcome.Rejected;
            }
            finally
            {
                RefreshLock.Release();
                if (raise)
                {
                    EventBus.EventBus.Raise(new TokenCouldNotBeRefreshedEvent());
                }
            }
        }

        /// <summary>
        /// Turns an exception from Parse into a failure kind. A blank body gives Empty, and
        /// application/xml gives ContentTypeUnexpected. A text/html body or a missing content type
        /// gives BadResponse.
        /// </summary>
        private static bool TryParse<TResponse, TError>(ApiRequestBase<TResponse, TError> request, ApiResponse<string> response, out TResponse result, out ApiError error)
            where TError : ApiErrorInfo
        {
            try
            {
                result = request.Parse(response);
                error = ApiError.None;
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error($"{request.GetType().Name} could not read the response: {ex}");
                result = default(TResponse);
                var type = response.ContentType;
                error = string.IsNullOrWhiteSpace(response.ResponseBody) ? ApiError.Empty
                    : type != null && !type.Contains("json") && !type.StartsWith("text/") ? ApiError.ContentTypeUnexpected
                    : ApiError.BadResponse;
                return false;
            }
        }

        /// <summary>
        /// Makes an error of the caller's type (its parameterless constructor may be non-public).
        /// </summary>
        private static TError NewError<TError>(ApiError kind, HttpStatusCode? status) where TError : ApiErrorInfo
        {
            try
            {
                // The true argument allows a non-public parameterless constructor, such as the
                // protected one on ApiErrorInfo<TReason>.
                var error = (TError)Activator.CreateInstance(typeof(TError), true);
                error.Error = kind;
                error.StatusCode = status;
                return error;
            }
            catch (MissingMethodException)
            {
                // Callers treat null as nothing to report, so onError is skipped for this failure.
                Logger.Error($"{typeof(TError).Name} has no parameterless constructor; error {kind} not reported");
                return null;
            }
        }

        private void LearnServerTime(DateTimeOffset? serverDate)
        {
            if (!serverDate.HasValue)
            {
                return;
            }
            // The offset is the server time minus local time. For example, a server at 10:00:07
            // against a local 10:00:00 gives +7s, which is saved only if it differs from
            // ServerTime.Offset by more than 2s. The save is not awaited.
            var offset = serverDate.Value - DateTimeOffset.UtcNow;
            // The Date header has whole seconds, so only a change beyond that is news.
            if ((offset - ServerTime.Offset).Duration() > TimeSpan.FromSeconds(2))
            {
                _serverTimeRepository.Save(offset).AndLogExceptions();
            }
        }

        /// <summary>
        /// Joins with exactly one slash. For example, a base ending in /v1/ and the path /songs
        /// give .../v1/songs, and a null path gives the base followed by a slash.
        /// </summary>
        private string CombineUrl(string path) => _apiConstants.BaseApiUrl.TrimEnd('/') + "/" + (path ?? string.Empty).TrimStart('/');

        private HttpClient Client
        {
            get
            {
                lock (Clients)
                {
                    // Because the key is the factory's runtime type, a later Api built with
                    // another instance of the same factory type reuses the first client.
                    var type = _httpClientFactory.GetType();
                    if (!Clients.TryGetValue(type, out var client))
                    {
                        client = _httpClientFactory.CreateClient();
                        Clients[type] = client;
                    }
                    return client;
                }
            }
        }

        /// <summary>
        /// Rebuilds a response with the stored body, status and media type, so Parse and TryParse
        /// treat a cached copy like a live one.
        /// </summary>
        private static ApiResponse<string> ToResponse(CachedApiResponse cached) =>
            new ApiResponse<string>(cached.Body, cached.Body, (HttpStatusCode)cached.StatusCode, cached.ContentType);

        private async Task<CachedApiResponse> ReadCachedAsync(string key)
        {
            try
            {
                // A missing key surfaces as KeyNotFoundException and becomes null; any other cache
                // exception propagates out of MakeRequest.
                return await _cacheManager.Cache.GetObject<CachedApiResponse>(key);
            }
            catch (KeyNotFoundException)
            {
                return null;
            }
        }

        private async Task WriteCachedAsync(string key, ApiResponse<string> response, int expiryDays)
        {
            var entry = new CachedApiResponse
            {
                Body = response.ResponseBody,
                StatusCode = (int)response.StatusCode,
                ContentType = response.ContentType,
                FetchedAt = DateTimeOffset.UtcNow
            };
            // Expiry is measured in days while freshness is judged separately by RefreshMinutes
            // against FetchedAt. An entry can therefore stay after it goes stale, serving as the
            // fallback when the network fails.
            await _cacheManager.Cache.InsertObject(key, entry, DateTimeOffset.Now.AddDays(expiryDays));
        }
    }
}
