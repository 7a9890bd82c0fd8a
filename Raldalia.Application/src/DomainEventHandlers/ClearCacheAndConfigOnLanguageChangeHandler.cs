/*
 * When the user's language changes, clears the cache, asks the API for a token refresh and resets
 * the app config.
 */
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Caching;
using Teltetec.Core.Infrastructure.Config;
using Teltetec.Core.Infrastructure.EventBus;

namespace Raldalia.Application.DomainEventHandlers
{
    public class ClearCacheAndConfigOnLanguageChangeHandler : IHandles<UserLanguageChangedEvent>
    {
        ICacheManager _cacheMan;
        IConfigManager _configManager;
        IApi _api;

        public ClearCacheAndConfigOnLanguageChangeHandler(ICacheManager cacheMan, IConfigManager configManager, IApi api)
        {
            _cacheMan = cacheMan;
            _configManager = configManager;
            _api = api;
        }

        public void Handle(UserLanguageChangedEvent args)
        {
            _cacheMan.ClearCache();
            // The three calls start in this order. ResetAppConfig is awaited in
            // ConfigChangeHandler but not here, so Handle returns before the reset finishes.
            _api.RequestTokenRefresh();
            _configManager.ResetAppConfig();
        }
    }
}
