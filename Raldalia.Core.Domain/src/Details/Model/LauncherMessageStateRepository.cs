/*
 * Persists three seen-message flags through the cache-backed repository base under a fixed key,
 * and reports the data as not temporary. The flag holder below is a plain settable class.
 */
using Teltetec.Core.Infrastructure.Caching;

namespace Raldalia.Core.Domain.Details.Model
{
    public class LauncherMessageStateRepository : RepositoryBase<LauncherMessageState>, ILauncherMessageStateRepository
    {
        public LauncherMessageStateRepository(ICacheManager cacheMan)
            : base("launcherMessgeState", cacheMan)
        {
        }

        public override bool IsTemporaryData => false;
    }

    /// <summary>
    /// All three flags start false until set.
    /// </summary>
    public class LauncherMessageState
    {
        public bool HasSeenPlayMeMessage { get; set; }
        public bool HasSeenGenericMessage { get; set; }
        public bool HasSeenTrackMessage { get; set; }
    }
}
