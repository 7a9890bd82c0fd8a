// Stands in for the maker's missing Teltetec.Core.Domain.Account.Model.FederatedLogin.FederatedLoginResult and LoginProvider.
using Newtonsoft.Json;
using Teltetec.Core.Infrastructure.Authentication;

namespace Teltetec.Core.Domain.Account.Model.FederatedLogin
{
    /// <summary>
    /// Outcome of a provider UI (<see cref="ILoginUI.Login"/>) or of the whole flow (<see cref="IFederatedLoginFlow.Login"/>).
    /// </summary>
    public class FederatedLoginResult
    {
        /// <summary>Kinds of outcome.</summary>
        public enum ResultType
        {
            /// <summary>The flow signed the user in: <see cref="Credentials"/> is set.</summary>
            Success,
            /// <summary>The provider UI succeeded: <see cref="AccessToken"/> or <see cref="AuthCode"/> is set, not yet exchanged.</summary>
            Successful,
            /// <summary>The exchange with the cloud failed.</summary>
            Failed,
            /// <summary>The provider UI failed with a message for the user in <see cref="ErrorInformation"/>.</summary>
            DialogError,
            /// <summary>The user cancelled the provider UI.</summary>
            Cancelled,
            /// <summary>An account with this identity's e-mail already exists (signed up another way).</summary>
            AccountExists,
            /// <summary>The provider UI failed.</summary>
            Error
        }

        /// <summary>Makes a result of type <see cref="ResultType.Failed"/>.</summary>
        public FederatedLoginResult() : this(ResultType.Failed)
        {
        }

        /// <summary>Makes a result of the given type.</summary>
        public FederatedLoginResult(ResultType result)
        {
            Result = result;
        }

        /// <summary>The outcome.</summary>
        public ResultType Result { get; set; }

        /// <summary>The user's credentials after a <see cref="ResultType.Success"/>.</summary>
        public UserCredentials Credentials { get; set; }

        /// <summary>True when the exchange created a new account.</summary>
        public bool IsNewAccount { get; set; }

        /// <summary>True when the error was already shown to the user.</summary>
        public bool IsErrorHandled { get; set; }

        /// <summary>A message about the failure, or null.</summary>
        public string ErrorInformation { get; set; }

        /// <summary>Provider access token (Facebook).</summary>
        public string AccessToken { get; set; }

        /// <summary>Provider server auth code (Google).</summary>
        public string AuthCode { get; set; }
    }

    /// <summary>
    /// A federated login provider offered by the app config (AppConfig.LoginProviders).
    /// </summary>
    public class LoginProvider
    {
        /// <summary>The provider id, "facebook" or "google".</summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>The scopes to ask the provider for.</summary>
        [JsonProperty("scopes")]
        public string[] Scopes { get; set; }
    }
}
