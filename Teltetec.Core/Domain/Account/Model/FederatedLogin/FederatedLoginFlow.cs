// Stands in for the maker's missing Teltetec.Core.Domain.Account.Model.FederatedLogin.IFederatedLoginFlow / FederatedLoginFlow.
using System.Threading.Tasks;
using Teltetec.Core.Domain.Account.Api;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Logging;

namespace Teltetec.Core.Domain.Account.Model.FederatedLogin
{
    /// <summary>
    /// Signs a user in through a federated identity provider.
    /// </summary>
    public interface IFederatedLoginFlow
    {
        /// <summary>
        /// Runs the provider's UI and exchanges its token with the cloud for user credentials.
        /// Gives Success with <see cref="FederatedLoginResult.Credentials"/>, or Failed, DialogError,
        /// Cancelled or AccountExists.
        /// </summary>
        Task<FederatedLoginResult> Login(IApi api, ILoginUI loginUI, string providerId, string[] scopes, string deviceId);
    }

    /// <summary>
    /// The provider UI gives an access token (Facebook) or auth code (Google); POST v1/auth/federated
    /// turns it into credentials, creating the account on first use.
    /// </summary>
    public class FederatedLoginFlow : IFederatedLoginFlow
    {
        /// <inheritdoc />
        public async Task<FederatedLoginResult> Login(IApi api, ILoginUI loginUI, string providerId, string[] scopes, string deviceId)
        {
            if (loginUI == null)
            {
                Logger.Warning($"No login UI for provider {providerId}");
                return new FederatedLoginResult(FederatedLoginResult.ResultType.Failed);
            }

            var provider = await loginUI.Login(scopes) ?? new FederatedLoginResult(FederatedLoginResult.ResultType.Error);
            switch (provider.Result)
            {
                case FederatedLoginResult.ResultType.Success:
                case FederatedLoginResult.ResultType.Successful:
                    break;
                case FederatedLoginResult.ResultType.Cancelled:
                    Logger.Debug($"Federated login with {providerId} cancelled");
                    return provider;
                default:
                    Logger.Warning($"Federated login with {providerId} failed in the provider: {provider.ErrorInformation}");
                    // An error the provider already showed is not shown again; one with a message is.
                    return new FederatedLoginResult(provider.IsErrorHandled || provider.ErrorInformation == null
                        ? FederatedLoginResult.ResultType.Failed : FederatedLoginResult.ResultType.DialogError)
                    {
                        IsErrorHandled = provider.IsErrorHandled,
                        ErrorInformation = provider.ErrorInformation
                    };
            }

            if (string.IsNullOrEmpty(provider.AccessToken) && string.IsNullOrEmpty(provider.AuthCode))
            {
                Logger.Error($"Federated login with {providerId} gave neither a token nor an auth code");
                return new FederatedLoginResult(FederatedLoginResult.ResultType.Failed);
            }

            ApiErrorInfo<FederatedLoginApiRequest.Error> error = null;
            var response = await api.MakeRequest<FederatedLoginApiRequest, FederatedLoginResponse, ApiErrorInfo<FederatedLoginApiRequest.Error>>(req =>
            {
                req.Provider = providerId;
                req.AccessToken = provider.AccessToken;
                req.AuthCode = provider.AuthCode;
                req.Scopes = scopes;
                req.DeviceId = deviceId;
            }, err => error = err);

            if (response?.Credentials != null)
            {
                return new FederatedLoginResult(FederatedLoginResult.ResultType.Success)
                {
                    Credentials = response.Credentials,
                    IsNewAccount = response.IsNewAccount
                };
            }

            Logger.Warning($"Federated login exchange with {providerId} failed: {error}");
            return new FederatedLoginResult(error?.Error == FederatedLoginApiRequest.Error.AccountExists
                ? FederatedLoginResult.ResultType.AccountExists : FederatedLoginResult.ResultType.Failed);
        }
    }
}
