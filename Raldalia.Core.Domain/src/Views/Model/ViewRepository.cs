/*
 * A generic cache-backed repository whose key is the type name in lower case; ViewRepository<Home>
 * stores under "home".
 */
using System;
using Teltetec.Core.Domain.SearchBrowse.Model;
using Teltetec.Core.Infrastructure.Caching;
using Teltetec.Core.Infrastructure.Logging;

namespace Raldalia.Core.Domain.Views.Model
{
    public class ViewRepository<T> : RepositoryBase<T>, IViewRepository<T>
    {
        public ViewRepository(ICacheManager cacheMan)
            : base(typeof(T).Name.ToLowerInvariant(), cacheMan)
        {
        }
    }
}
