// Stands in for the maker's missing Teltetec.Core.Domain.Account.Api.StartMobileLoginApiRequest,
// VerifyMobileNumberApiRequest and PasswordResetRequest.
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using Teltetec.Core.Infrastructure.Api;

namespace Teltetec.Core.Domain.Account.Api
{
    /// <summary>
    /// Asks the cloud to send an SMS code to a mobile number for <see cref="LoginRequest"/>.
    /// True when the SMS was sent. Sent with the app's client credentials.
    /// </summary>
    public class StartMobileLoginApiRequest : ApiRequestBase<bool, ApiErrorInfo<StartMobileLoginApiRequest.Error>>
    {
        /// <summary>Failure reasons.</summary>
        public enum Error
        {
            /// <summary>No reason given.</summary>
            None,
            /// <summary>Network or server failure.</summary>
            Unknown,
            /// <summary>The number is not a valid mobile number (400).</summary>
            InvalidNumber
        }

        /// <summary>Mobile number with dialling code.</summary>
        public string MobileNumber { get; set; }

        /// <summary>Token scope, "all" from the app.</summary>
        public string Scope { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => "v1/auth/mobile/start";

        /// <inheritdoc />
        protected override HttpMethod HttpMethod => HttpMethod.Post;

        /// <inheritdoc />
        protected override bool IsClientAuthenticationSupported => true;

        /// <inheritdoc />
        public override bool IsUserAuthenticatedRequest => false;

        /// <inheritdoc />
        protected override string BuildRequestBody()
        {
            return JsonConvert.SerializeObject(new { mobile_number = MobileNumber, scope = Scope }, RequestBodySerializationSettings);
        }

        /// <summary>Reads <c>{"sms_sent": bool}</c>.</summary>
        protected override bool ParseResponse(ApiResponse<string> response)
        {
            return JsonConvert.DeserializeAnonymousType(response.Result, new { sms_sent = false }).sms_sent;
        }

        /// <inheritdoc />
        protected override ApiErrorInfo<Error> CreateErrorInfo(ApiResponse<string> apiResponse)
        {
            return new ApiErrorInfo<Error>(apiResponse.StatusCode == HttpStatusCode.BadRequest ? Error.InvalidNumber : Error.Unknown, apiResponse);
        }
    }

    /// <summary>
    /// Confirms a new mobile number of the signed-in user with the SMS code sent after
    /// <see cref="UpdateUserDetailsApiRequest"/>; the number is stored on success.
    /// </summary>
    public class VerifyMobileNumberApiRequest : ApiRequestBase<bool, ApiErrorInfo<VerifyMobileNumberApiRequest.Error>>
    {
        /// <summary>Failure reasons.</summary>
        public enum Error
        {
            /// <summary>No reason given.</summary>
            None,
            /// <summary>Network or server failure.</summary>
            Unknown,
            /// <summary>The code does not match (400).</summary>
            InvalidCode
        }

        /// <summary>The new mobile number with dialling code.</summary>
        public string MobileNumber { get; set; }

        /// <summary>The six-digit code from the SMS.</summary>
        public string Code { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => "v1/user/mobile/verify";

        /// <inheritdoc />
        protected override HttpMethod HttpMethod => HttpMethod.Post;

        /// <inheritdoc />
        protected override string BuildRequestBody()
        {
            return JsonConvert.SerializeObject(new { mobile_number = MobileNumber, code = Code }, RequestBodySerializationSettings);
        }

        /// <inheritdoc />
        protected override bool ParseResponse(ApiResponse<string> response) => true;

        /// <inheritdoc />
        protected override ApiErrorInfo<Error> CreateErrorInfo(ApiResponse<string> apiResponse)
        {
            return new ApiErrorInfo<Error>(apiResponse.StatusCode == HttpStatusCode.BadRequest ? Error.InvalidCode : Error.Unknown, apiResponse);
        }
    }

    /// <summary>
    /// Asks the cloud to e-mail a password reset link. Sent with the app's client credentials.
    /// </summary>
    public class PasswordResetRequest : ApiRequestBase<string>
    {
        /// <summary>The account's e-mail address.</summary>
        public string Email { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => "v1/user/password/reset";

        /// <inheritdoc />
        protected override HttpMethod HttpMethod => HttpMethod.Post;

        /// <inheritdoc />
        protected override bool IsClientAuthenticationSupported => true;

        /// <inheritdoc />
        public override bool IsUserAuthenticatedRequest => false;

        /// <inheritdoc />
        protected override string BuildRequestBody()
        {
            return JsonConvert.SerializeObject(new { email = Email }, RequestBodySerializationSettings);
        }

        /// <summary>The raw answer (the app ignores it).</summary>
        protected override string ParseResponse(ApiResponse<string> response) => response.ResponseBody;
    }
}
