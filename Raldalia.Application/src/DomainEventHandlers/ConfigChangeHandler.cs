/*
 * After a user signs in, clears the stored config and then reloads the app config on a background
 * task.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Teltetec.Core.Domain.Account.DomainEvents;
using Teltetec.Core.Infrastructure.Config;
using Teltetec.Core.Infrastructure.EventBus;
using Teltetec.Core.Infrastructure.Logging;

namespace Raldalia.Application.DomainEventHandlers
{
    public class ConfigChangeHandler : IHandles<UserSignedInEvent>
    {
        IConfigManager _configManager;

        public ConfigChangeHandler(IConfigManager configManager)
        {
            _configManager = configManager;
        }

        public void Handle(UserSignedInEvent args)
        {
            Logger.Debug("Firing ConfigChangeHandler following user signing in");
            // Task.Run lets Handle return at once. The task is never observed, so failures in
            // Clear or ResetAppConfig do not reach the event's sender.
            Task.Run(async () =>
            {
                _configManager.Clear();
                await _configManager.ResetAppConfig();
            });
        }
    }
}
