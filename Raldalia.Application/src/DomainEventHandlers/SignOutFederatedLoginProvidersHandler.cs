/*
 * On sign-out, logs out of each federated login provider that the login factory lists as
 * supported.
 */
using Teltetec.Core.Domain.Account.DomainEvents;
using Teltetec.Core.Domain.Account.Model.FederatedLogin;
using Teltetec.Core.Infrastructure.EventBus;
using Teltetec.Core.Infrastructure.Logging;
using System;

namespace Raldalia.Application.DomainEventHandlers
{
    public class SignOutFederatedLoginProvidersHandler : IHandles<UserSignedOutEvent>
    {
        ILoginUIFactory _loginFactory;

        public SignOutFederatedLoginProvidersHandler(ILoginUIFactory loginFactory)
        {
            _loginFactory = loginFactory;
        }

        public void Handle(UserSignedOutEvent args)
        {
            foreach (var service in _loginFactory.SupportedProviders)
            {
                // Create sits outside the try block, so an exception from it ends the loop for the
                // remaining providers.
                var loginClient = _loginFactory.Create(service);
                // Each logout has its own try block. A failing provider is logged as a warning,
                // and the loop moves on to the next provider.
                try
                {
                    loginClient.Logout();
                }
                catch (Exception ex)
                {
                    Logger.Warning($"Exception when signing out of federated login provider '{service}': {ex.Message}");
                }
            }
        }
    }
}
