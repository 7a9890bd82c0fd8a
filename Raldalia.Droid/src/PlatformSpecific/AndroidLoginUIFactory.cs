/*
 * Creates the Android login UI for a provider id. Facebook and Google are listed as supported.
 * Instances are built through the MvvmCross IoC container, so constructor dependencies such as the
 * current top activity are injected.
 */
using Teltetec.Core.Domain.Account.Model.FederatedLogin;
using Teltetec.Core.Infrastructure.Logging;
using MvvmCross.Platform;

namespace Raldalia.Droid.PlatformSpecific
{
    public class AndroidLoginUIFactory : LoginUIFactoryBase, Teltetec.Core.Domain.Account.Model.FederatedLogin.ILoginUIFactory
    {
        public override string[] SupportedProviders { get; } = { "facebook", "google" };

        /// <summary>
        /// The explicit interface member forwards to the base class implementation, which works
        /// from SupportedProviders.
        /// </summary>
        bool Teltetec.Core.Domain.Account.Model.FederatedLogin.ILoginUIFactory.IsProviderSupported(string providerId)
        {
            return IsProviderSupported(providerId);
        }

        public ILoginUI Create(string providerId)
        {
            // Matching is exact and case-sensitive. Any other id logs a warning and returns null,
            // so callers must check for null.
            switch (providerId)
            {
                case "facebook":
                    return Mvx.IocConstruct<AndroidFacebookLogin>();

                case "google":
                    return Mvx.IocConstruct<AndroidGoogleLogin>();

                default:
                    Logger.Warning($"Unsupported login provider {providerId} creation attempted");
                    return null;
            }
        }
    }
}
