// Stands in for the maker's missing Teltetec.Core.Domain.Account.Api.RegisterRequest.
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using Teltetec.Core.Infrastructure.Api;

namespace Teltetec.Core.Domain.Account.Api
{
    /// <summary>
    /// Creates an account with an e-mail and password (answered with credentials), or with a mobile
    /// number (answered with an SMS code, then signed in through <see cref="LoginRequest"/>).
    /// Sent with the app's client credentials. Also passed between screens as JSON.
    /// </summary>
    public class RegisterRequest : ApiRequestBase<RegistrationResult, RegistrationError>
    {
        /// <summary>E-mail address (e-mail registration).</summary>
        public string Email { get; set; }

        /// <summary>Password (e-mail registration).</summary>
        public string Password { get; set; }

        /// <summary>Mobile number with dialling code (mobile registration).</summary>
        public string MobileNumber { get; set; }

        /// <summary>This phone's unique id.</summary>
        public string DeviceId { get; set; }

        /// <summary>Token scope, "all" from the app.</summary>
        public string Scope { get; set; }

        /// <summary>Two-letter country of the user, from the IP lookup.</summary>
        public string CountryCode { get; set; }

        /// <summary>First name, may be null.</summary>
        public string FirstName { get; set; }

        /// <summary>Last name, may be null.</summary>
        public string LastName { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => "v1/user";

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
                email = Email,
                password = Password,
                mobile_number = MobileNumber,
                first_name = FirstName,
                last_name = LastName,
                country_code = CountryCode,
                device_id = DeviceId,
                scope = Scope
            }, RequestBodySerializationSettings);
        }

        /// <inheritdoc />
        protected override RegistrationResult ParseResponse(ApiResponse<string> response)
        {
            return JsonConvert.DeserializeObject<RegistrationResult>(response.Result);
        }

        /// <summary>
        /// 409: the e-mail (AccountExists) or number (ExistingAccount) is taken; 422: the password is
        /// refused; anything else is Unknown.
        /// </summary>
        protected override RegistrationError CreateErrorInfo(ApiResponse<string> apiResponse)
        {
            var reason = RegistrationError.Reason.Unknown;
            if (apiResponse.StatusCode == HttpStatusCode.Conflict)
                reason = string.IsNullOrEmpty(Email) ? RegistrationError.Reason.ExistingAccount : RegistrationError.Reason.AccountExists;
            else if (apiResponse.StatusCode == HttpStatusCode.UnprocessableEntity)
                reason = RegistrationError.Reason.PasswordInvalid;
            return new RegistrationError { StatusCode = apiResponse.StatusCode, ErrorReason = reason };
        }
    }
}
