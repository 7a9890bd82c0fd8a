/*
 * Whenever a sign-out event arrives, sends the user to the login screen with the back stack
 * cleared. As a result, screens from the signed-out session cannot be reached by going back.
 */
using Teltetec.Core.Domain.Account.DomainEvents;
using Teltetec.Core.Infrastructure.EventBus;
using Teltetec.Core.Infrastructure.Logging;
using MvvmCross.Core.ViewModels;
using Teltetec.ApplicationHelpers.Navigation;
using Teltetec.ApplicationHelpers.ViewModels;
using Raldalia.Application.ViewModels.Account;
using Teltetec.Core.Domain.Account.Model;
using Raldalia.Core.Domain.Ftu.Model;

namespace Raldalia.Application.DomainEventHandlers
{
    public class ShowSignInIfUserSignedOutHandler : TeltetecNavigatingObject, IHandles<UserSignedOutEvent>
    {
        IFtuState _ftuState;

        public ShowSignInIfUserSignedOutHandler(IFtuState ftuState)
        {
            _ftuState = ftuState;
        }

        public void Handle(UserSignedOutEvent args)
        {
            ShowViewModel<LoginViewModel>(NavigationFlags.ClearBackStack);
        }
    }
}
