/*
 * When the auth token cannot be refreshed, re-initialises the user account and sends the user to
 * the login screen with the back stack cleared.
 */
using Teltetec.ApplicationHelpers.Navigation;
using Teltetec.ApplicationHelpers.ViewModels;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Infrastructure.Authentication;
using Teltetec.Core.Infrastructure.EventBus;
using Teltetec.Core.Infrastructure.Logging;
using Raldalia.Application.ViewModels.Account;
using System;

namespace Raldalia.Application.DomainEventHandlers
{
    public class ForceSignOutIfTokenRefreshFailsHandler : TeltetecNavigatingObject, IHandles<TokenCouldNotBeRefreshedEvent>
    {
        IUserAccount _userAccount;

        public ForceSignOutIfTokenRefreshFailsHandler(IUserAccount userAccount)
        {
            _userAccount = userAccount;
        }

        public async void Handle(TokenCouldNotBeRefreshedEvent args)
        {
            // The account is initialised with true before navigating. Because Handle is async
            // void, an exception here skips the navigation and does not reach the sender.
            await _userAccount.InitialiseAsync(true);
            // doNotNavigateToHomePage is passed to LoginViewModel as an anonymous-object
            // navigation parameter.
            ShowViewModel<LoginViewModel>(new { doNotNavigateToHomePage = true }, NavigationFlags.ClearBackStack);
        }
    }
    
}
