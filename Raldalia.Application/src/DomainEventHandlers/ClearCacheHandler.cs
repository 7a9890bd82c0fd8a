/*
 * Clears the cache whenever a user signs in, a user signs out, or a service sign-in happens. Each
 * event is handled by its own overload.
 */
using Teltetec.Core.Domain.Account.DomainEvents;
using Teltetec.Core.Infrastructure.Caching;
using Teltetec.Core.Infrastructure.Config;
using Teltetec.Core.Infrastructure.EventBus;

namespace Raldalia.Application.DomainEventHandlers
{
    public class ClearCacheHandler : IHandles<UserSignedInEvent>, IHandles<UserSignedOutEvent>, IHandles<ServiceSignedInEvent>
    {
        ICacheManager _cacheMan;

        public ClearCacheHandler(ICacheManager cacheMan)
        {
            _cacheMan = cacheMan;
        }

        /// <summary>
        /// Sign-out is the only event that also clears the secure cache. The two sign-in handlers
        /// leave it in place.
        /// </summary>
        public void Handle(UserSignedOutEvent args)
        {
            _cacheMan.ClearCache();
            _cacheMan.ClearSecureCache();
        }

        public void Handle(UserSignedInEvent args)
        {
            _cacheMan.ClearCache();
        }

        public void Handle(ServiceSignedInEvent args)
        {
            _cacheMan.ClearCache();
        }
    }
}
