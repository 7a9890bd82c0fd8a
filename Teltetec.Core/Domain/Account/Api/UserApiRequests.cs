// Stands in for the maker's missing Teltetec.Core.Domain.Account.Api.GetUserConfigApiRequest, and the
// requests UserAccount and ProfileImageUpdater need that no caller names (GetUserDetailsApiRequest,
// SignOutApiRequest, UploadProfileImageApiRequest).
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Infrastructure.Api;

namespace Teltetec.Core.Domain.Account.Api
{
    /// <summary>
    /// Reads the signed-in user's account details.
    /// </summary>
    public class GetUserDetailsApiRequest : ApiRequestBase<UserInfo>
    {
        /// <inheritdoc />
        protected override string UrlPath => "v1/user";

        /// <inheritdoc />
        protected override UserInfo ParseResponse(ApiResponse<string> response)
        {
            return JsonConvert.DeserializeObject<UserInfo>(response.Result);
        }
    }

    /// <summary>
    /// Revokes the signed-in user's tokens on the server.
    /// </summary>
    public class SignOutApiRequest : ApiRequestBase<bool>
    {
        /// <inheritdoc />
        protected override string UrlPath => "v1/auth/token";

        /// <inheritdoc />
        protected override HttpMethod HttpMethod => HttpMethod.Delete;

        /// <inheritdoc />
        protected override bool ParseResponse(ApiResponse<string> response) => true;
    }

    /// <summary>
    /// Reads per-user settings as string pairs, e.g. "sendlogs" = "true".
    /// </summary>
    public class GetUserConfigApiRequest : ApiRequestBase<Dictionary<string, string>>
    {
        /// <inheritdoc />
        protected override string UrlPath => "v1/user/config";

        /// <inheritdoc />
        protected override Dictionary<string, string> ParseResponse(ApiResponse<string> response)
        {
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(response.Result);
        }
    }

    /// <summary>
    /// Uploads a new profile photo (sent base64 in JSON) and gives its URI.
    /// </summary>
    public class UploadProfileImageApiRequest : ApiRequestBase<string>
    {
        /// <summary>The image file's bytes (JPEG or PNG).</summary>
        public byte[] Image { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => "v1/user/image";

        /// <inheritdoc />
        protected override HttpMethod HttpMethod => HttpMethod.Put;

        /// <inheritdoc />
        protected override bool ValidateRequest() => Image != null && Image.Length > 0;

        /// <inheritdoc />
        protected override string BuildRequestBody()
        {
            return JsonConvert.SerializeObject(new { image = Convert.ToBase64String(Image) });
        }

        /// <summary>Reads <c>{"image_uri": "..."}</c>.</summary>
        protected override string ParseResponse(ApiResponse<string> response)
        {
            return JsonConvert.DeserializeAnonymousType(response.Result, new { image_uri = (string)null }).image_uri;
        }
    }
}
