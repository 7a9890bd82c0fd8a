// Stands in for the maker's missing Teltetec.Core.Domain.Account.Api.UpdateUserDetailsApiRequest.
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using Teltetec.Core.Infrastructure.Api;

namespace Teltetec.Core.Domain.Account.Api
{
    /// <summary>
    /// Changes the signed-in user's details; only the members set are sent. A new mobile number is
    /// only stored once confirmed with <see cref="VerifyMobileNumberApiRequest"/>: the server sends it
    /// an SMS code (again on each repeat of this request).
    /// </summary>
    public class UpdateUserDetailsApiRequest : ApiRequestBase<bool, RegistrationError>
    {
        /// <summary>New e-mail address.</summary>
        public string Email { get; set; }

        /// <summary>New mobile number with dialling code.</summary>
        public string MobileNumber { get; set; }

        /// <summary>Consent to marketing e-mail.</summary>
        public bool? CrmEmailAllowed { get; set; }

        /// <inheritdoc />
        protected override string UrlPath => "v1/user";

        /// <inheritdoc />
        protected override HttpMethod HttpMethod => HttpMethod.Patch;

        /// <inheritdoc />
        protected override string BuildRequestBody()
        {
            return JsonConvert.SerializeObject(new { email = Email, mobile_number = MobileNumber, crm_email_allowed = CrmEmailAllowed },
                RequestBodySerializationSettings);
        }

        /// <inheritdoc />
        protected override bool ParseResponse(ApiResponse<string> response) => true;

        /// <summary>
        /// 409: the e-mail (EmailAddressAlreadyUsed) or number (NumberAlreadyUsed) belongs to another
        /// account; anything else is Unknown.
        /// </summary>
        protected override RegistrationError CreateErrorInfo(ApiResponse<string> apiResponse)
        {
            var reason = apiResponse.StatusCode != HttpStatusCode.Conflict ? RegistrationError.Reason.Unknown
                : string.IsNullOrEmpty(Email) ? RegistrationError.Reason.NumberAlreadyUsed : RegistrationError.Reason.EmailAddressAlreadyUsed;
            return new RegistrationError { StatusCode = apiResponse.StatusCode, ErrorReason = reason };
        }
    }
}
