/*
 * On sign-out, clears the stored config and the service accounts.
 */
using Teltetec.Core.Domain.Account.DomainEvents;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Infrastructure.Config;
using Teltetec.Core.Infrastructure.EventBus;
using Teltetec.Core.Infrastructure.Logging;

namespace Raldalia.Application.DomainEventHandlers
{
    public class RefreshConfigIfUserSignedOutHandler : IHandles<UserSignedOutEvent>
    {
        IConfigManager _configManager;
        IServiceAccounts _serviceAccounts;

        public RefreshConfigIfUserSignedOutHandler(IConfigManager configManager, IServiceAccounts serviceAccounts)
        {
            _configManager = configManager;
            _serviceAccounts = serviceAccounts;
        }

        public void Handle(UserSignedOutEvent args)
        {
            Logger.Debug("Clearing config following sign out");
            // Nothing is reloaded here; Clear is the only call made on each. ConfigChangeHandler
            // reloads config on the next sign-in.
            _configManager.Clear();
            _serviceAccounts.Clear();
        }
    }
}
