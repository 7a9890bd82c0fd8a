// Stands in for the maker's missing Teltetec.Core.Domain.Account.Api.LoginRequest.
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Authentication;

namespace Teltetec.Core.Domain.Account.Api
{
    /// <summary>
    /// Gets user credentials with an e-mail and password, or with a mobile number and the SMS code
    /// sent by <see cref="StartMobileLoginApiRequest"/> (when <see cref="MobileVerificationCode"/> is set).
    /// Sent with the app's client credentials.
    /// </summary>
    public class LoginRequest : ApiRequestBase<UserCredentials, LoginError>
    {
        /// <summary>E-mail address.</summary>
        public string Username { get; set; }

        /// <summary>Password.</summary>
        public string Password { get; set; }

        /// <summary>Mobile number with dialling code, e.g. "+447123456789".</summary>
        public string MobileNumber { get; set; }

        /// <summary>The six-digit code from the SMS.</summary>
        public string MobileVerificationCode { get; set; }

        /// <summary>This phone's unique id.</summary>
        public string DeviceId { get; set; }

        /// <summary>Token scope, "all" from the app.</summary>
        public string Scope { get; set; }

        private bool IsMobile => !string.IsNullOrEmpty(MobileVerificationCode);

        /// <inheritdoc />
        protected override string UrlPath => "v1/auth/token";

        /// <inheritdoc />
        protected override HttpMethod HttpMethod => HttpMethod.Post;

        /// <inheritdoc />
        protected override bool IsClientAuthenticationSupported => true;

        /// <inheritdoc />
        public override bool IsUserAuthenticatedRequest => false;

        /// <inheritdoc />
        protected override string BuildRequestBody()
        {
            var body = IsMobile
                ? (object)new { grant_type = "mobile", mobile_number = MobileNumber, code = MobileVerificationCode, scope = Scope, device_id = DeviceId }
                : new { grant_type = "password", username = Username, password = Password, scope = Scope, device_id = DeviceId };
            return JsonConvert.SerializeObject(body, RequestBodySerializationSettings);
        }

        /// <inheritdoc />
        protected override UserCredentials ParseResponse(ApiResponse<string> response)
        {
            return JsonConvert.DeserializeObject<UserCredentials>(response.Result);
        }

        /// <summary>
        /// 400 and 401 mean a wrong code (mobile) or wrong e-mail or password; anything else is Unknown.
        /// </summary>
        protected override LoginError CreateErrorInfo(ApiResponse<string> apiResponse)
        {
            var refused = apiResponse.StatusCode == HttpStatusCode.BadRequest || apiResponse.StatusCode == HttpStatusCode.Unauthorized;
            return new LoginError
            {
                StatusCode = apiResponse.StatusCode,
                ErrorReason = !refused ? LoginError.Reason.Unknown
                    : IsMobile ? LoginError.Reason.IncorrectMobileVerificationCode : LoginError.Reason.InvalidCredentials
            };
        }
    }
}
