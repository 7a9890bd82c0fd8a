// Stands in for the maker's missing Teltetec.Core.Domain.Account.Api.LoginError, RegistrationError and RegistrationResult.
using Newtonsoft.Json;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Authentication;

namespace Teltetec.Core.Domain.Account.Api
{
    /// <summary>
    /// Why a <see cref="LoginRequest"/> failed. Always a non-null object when a login fails.
    /// </summary>
    public class LoginError : ApiErrorInfo
    {
        /// <summary>Login failure reasons.</summary>
        public enum Reason
        {
            /// <summary>Anything not listed (network, server).</summary>
            Unknown,
            /// <summary>Wrong e-mail or password.</summary>
            InvalidCredentials,
            /// <summary>The SMS code does not match the mobile number.</summary>
            IncorrectMobileVerificationCode
        }

        /// <summary>The reason; Unknown when the failure came from the network or server.</summary>
        public Reason ErrorReason { get; set; }
    }

    /// <summary>
    /// Why a registration or account detail change failed.
    /// </summary>
    public class RegistrationError : ApiErrorInfo
    {
        /// <summary>Registration failure reasons.</summary>
        public enum Reason
        {
            /// <summary>Anything not listed (network, server).</summary>
            Unknown,
            /// <summary>E-mail registration: an account with this e-mail exists.</summary>
            AccountExists,
            /// <summary>The password does not meet the rules.</summary>
            PasswordInvalid,
            /// <summary>Detail change: another account uses this e-mail.</summary>
            EmailAddressAlreadyUsed,
            /// <summary>Detail change: another account uses this mobile number.</summary>
            NumberAlreadyUsed,
            /// <summary>Mobile registration: an account with this number exists.</summary>
            ExistingAccount
        }

        /// <summary>The reason; Unknown when the failure came from the network or server.</summary>
        public Reason ErrorReason { get; set; }
    }

    /// <summary>
    /// The answer to a <see cref="RegisterRequest"/>.
    /// </summary>
    public class RegistrationResult
    {
        /// <summary>The new user's credentials; null for mobile registration, which signs in after the SMS code.</summary>
        [JsonProperty("credentials")]
        public UserCredentials Credentials { get; set; }

        /// <summary>True when a verification code was sent to the mobile number.</summary>
        [JsonProperty("sms_sent")]
        public bool SmsSent { get; set; }
    }
}
