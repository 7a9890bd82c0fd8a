// The requests the maker's ServiceAccounts needs:
// GetServiceAccountsApiRequest, RemoveServiceApiRequest and AuthorizeServiceApiRequest.
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Infrastructure.Api;

namespace Teltetec.Core.Domain.Account.Api
{
    /// <summary>
    /// Lists the music services the user can link, with their sign-in state.
    /// </summary>
    public class GetServiceAccountsApiRequest : ApiRequestBase<List<ServiceAccount>>
    {
        /// <inheritdoc />
        protected override string UrlPath => "v1/user/services";

        /// <summary>Reads <c>{"services": [ServiceAccount]}</c>.</summary>
        protected override List<ServiceAccount> ParseResponse(ApiResponse<string> response)
        {
            return JObject.Parse(response.Result)["services"]?.ToObject<List<ServiceAccount>>() ?? new List<ServiceAccount>();
        }
    }

    /// <summary>
    /// Unlinks a music service from the user's account.
    /// </summary>
    public class RemoveServiceApiRequest : ApiRequestBase<bool>
    {
        /// <summary>The service id.</summary>
        public string ServiceId { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => $"v1/user/services/{Uri.EscapeDataString(ServiceId)}";

        /// <inheritdoc />
        protected override HttpMethod HttpMethod => HttpMethod.Delete;

        /// <inheritdoc />
        protected override bool ValidateRequest() => !string.IsNullOrEmpty(ServiceId);

        /// <inheritdoc />
        protected override bool ParseResponse(ApiResponse<string> response) => true;
    }

    /// <summary>
    /// Where to send the user to link a music service: the cloud runs the service's OAuth and
    /// finally redirects to <see cref="RedirectUri"/> with <c>?result=success</c> or <c>?error=code</c>.
    /// </summary>
    public class ServiceAuthorization
    {
        /// <summary>The page that starts the service's sign-in.</summary>
        [JsonProperty("authorize_url")]
        public Uri AuthorizeUri { get; set; }

        /// <summary>The address the sign-in ends at.</summary>
        [JsonProperty("redirect_uri")]
        public Uri RedirectUri { get; set; }
    }

    /// <summary>
    /// Starts linking a music service to the signed-in user.
    /// </summary>
    public class AuthorizeServiceApiRequest : ApiRequestBase<ServiceAuthorization>
    {
        /// <summary>The service id.</summary>
        public string ServiceId { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => $"v1/user/services/{Uri.EscapeDataString(ServiceId)}/authorize";

        /// <inheritdoc />
        protected override HttpMethod HttpMethod => HttpMethod.Post;

        /// <inheritdoc />
        protected override bool ValidateRequest() => !string.IsNullOrEmpty(ServiceId);

        /// <inheritdoc />
        protected override ServiceAuthorization ParseResponse(ApiResponse<string> response)
        {
            return JsonConvert.DeserializeObject<ServiceAuthorization>(response.Result);
        }
    }
}
