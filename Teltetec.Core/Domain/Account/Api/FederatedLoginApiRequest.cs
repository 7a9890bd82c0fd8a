// The request the maker's FederatedLoginFlow needs.
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Authentication;

namespace Teltetec.Core.Domain.Account.Api
{
    /// <summary>
    /// The answer to a <see cref="FederatedLoginApiRequest"/>.
    /// </summary>
    public class FederatedLoginResponse
    {
        /// <summary>The user's credentials.</summary>
        [JsonProperty("credentials")]
        public UserCredentials Credentials { get; set; }

        /// <summary>True when the exchange created the account.</summary>
        [JsonProperty("is_new_account")]
        public bool IsNewAccount { get; set; }
    }

    /// <summary>
    /// Exchanges a federated provider's access token or auth code for user credentials, creating
    /// the account on first use. Sent with the app's client credentials.
    /// </summary>
    public class FederatedLoginApiRequest : ApiRequestBase<FederatedLoginResponse, ApiErrorInfo<FederatedLoginApiRequest.Error>>
    {
        /// <summary>Failure reasons.</summary>
        public enum Error
        {
            /// <summary>No reason given.</summary>
            None,
            /// <summary>Network or server failure.</summary>
            Unknown,
            /// <summary>The provider refused the token (400, 401).</summary>
            InvalidToken,
            /// <summary>The identity's e-mail belongs to an account made another way (409).</summary>
            AccountExists
        }

        /// <summary>The provider id, "facebook" or "google".</summary>
        public string Provider { get; set; }

        /// <summary>The provider's access token (Facebook).</summary>
        public string AccessToken { get; set; }

        /// <summary>The provider's server auth code (Google).</summary>
        public string AuthCode { get; set; }

        /// <summary>The scopes granted.</summary>
        public string[] Scopes { get; set; }

        /// <summary>This phone's unique id.</summary>
        public string DeviceId { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => "v1/auth/federated";

        /// <inheritdoc />
        protected override HttpMethod HttpMethod => HttpMethod.Post;

        /// <inheritdoc />
        protected override bool IsClientAuthenticationSupported => true;

        /// <inheritdoc />
        public override bool IsUserAuthenticatedRequest => false;

        /// <inheritdoc />
        protected override string BuildRequestBody()
        {
            return JsonConvert.SerializeObject(new
            {
                provider = Provider,
                token = AccessToken,
                auth_code = AuthCode,
                scopes = Scopes,
                device_id = DeviceId
            }, RequestBodySerializationSettings);
        }

        /// <inheritdoc />
        protected override FederatedLoginResponse ParseResponse(ApiResponse<string> response)
        {
            return JsonConvert.DeserializeObject<FederatedLoginResponse>(response.Result);
        }

        /// <inheritdoc />
        protected override ApiErrorInfo<Error> CreateErrorInfo(ApiResponse<string> apiResponse)
        {
            var status = apiResponse.StatusCode;
            var reason = status == HttpStatusCode.Conflict ? Error.AccountExists
                : status == HttpStatusCode.BadRequest || status == HttpStatusCode.Unauthorized ? Error.InvalidToken
                : Error.Unknown;
            return new ApiErrorInfo<Error>(reason, apiResponse);
        }
    }
}
