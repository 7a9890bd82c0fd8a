// Request class the maker's token refresh needs (not in the repo); path and body in the style of the v1 requests.
using System.Net.Http;
using Newtonsoft.Json;
using Teltetec.Core.Infrastructure.Api;

namespace Teltetec.Core.Infrastructure.Authentication
{
    /// <summary>
    /// Exchanges a refresh token for new credentials: POST v1/auth/token with the app's client
    /// credentials and <c>{"grant_type":"refresh_token","refresh_token":...}</c>.
    /// </summary>
    public class RefreshTokenApiRequest : ApiRequestBase<UserCredentials>
    {
        /// <summary>The stored refresh token.</summary>
        public string RefreshToken { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => "v1/auth/token";

        /// <inheritdoc />
        protected override HttpMethod HttpMethod => HttpMethod.Post;

        /// <inheritdoc />
        protected override string RequestContentType => "application/json";

        /// <inheritdoc />
        public override bool IsUserAuthenticatedRequest => false;

        /// <inheritdoc />
        protected override bool IsClientAuthenticationSupported => true;

        /// <inheritdoc />
        protected override bool ValidateRequest() => !string.IsNullOrEmpty(RefreshToken);

        /// <inheritdoc />
        protected override string BuildRequestBody() =>
            JsonConvert.SerializeObject(new { grant_type = "refresh_token", refresh_token = RefreshToken }, RequestBodySerializationSettings);

        /// <inheritdoc />
        protected override UserCredentials ParseResponse(ApiResponse<string> response) =>
            JsonConvert.DeserializeObject<UserCredentials>(response.Result);
    }
}
