// Stands in for the maker's missing Teltetec.Core.Domain.Account.Model.FederatedLogin.ILoginUI,
// ILoginUIFactory and LoginUIFactoryBase (implemented on the platform side).
using System.Linq;
using System.Threading.Tasks;

namespace Teltetec.Core.Domain.Account.Model.FederatedLogin
{
    /// <summary>
    /// A federated identity provider's own sign-in UI (Facebook, Google).
    /// </summary>
    public interface ILoginUI
    {
        /// <summary>The provider id, e.g. "facebook".</summary>
        string ProviderId { get; }

        /// <summary>
        /// Shows the provider's sign-in. Gives <see cref="FederatedLoginResult.ResultType.Successful"/>
        /// with an <see cref="FederatedLoginResult.AccessToken"/> or <see cref="FederatedLoginResult.AuthCode"/>,
        /// or Cancelled or Error.
        /// </summary>
        Task<FederatedLoginResult> Login(string[] scopes = null);

        /// <summary>Signs out of the provider.</summary>
        void Logout();
    }

    /// <summary>
    /// Makes the platform's <see cref="ILoginUI"/> for a provider.
    /// </summary>
    public interface ILoginUIFactory
    {
        /// <summary>The provider ids this platform has a UI for.</summary>
        string[] SupportedProviders { get; }

        /// <summary>True when <paramref name="providerId"/> is in <see cref="SupportedProviders"/>.</summary>
        bool IsProviderSupported(string providerId);

        /// <summary>Makes the UI for a provider, or null when unsupported.</summary>
        ILoginUI Create(string providerId);
    }

    /// <summary>
    /// Base of platform login UI factories: the supported-provider check.
    /// </summary>
    public abstract class LoginUIFactoryBase
    {
        /// <summary>The provider ids this platform has a UI for.</summary>
        public abstract string[] SupportedProviders { get; }

        /// <summary>True when <paramref name="providerId"/> is one of <see cref="SupportedProviders"/>.</summary>
        public bool IsProviderSupported(string providerId)
        {
            return providerId != null && (SupportedProviders?.Contains(providerId) ?? false);
        }
    }
}
