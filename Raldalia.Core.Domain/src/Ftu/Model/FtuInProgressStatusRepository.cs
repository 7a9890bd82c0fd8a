/*
 * Persists the FtuInProgressStatus flag through the shared repository base, under the cache key
 * isFtuChatInProgress, with the data marked as not temporary.
 */
using Teltetec.Core.Infrastructure.Caching;

namespace Raldalia.Core.Domain.Ftu.Model
{
    public interface IFtuInProgressStatusRepository: IRepository<FtuInProgressStatus> { }

    public class FtuInProgressStatusRepository : RepositoryBase<FtuInProgressStatus>, IFtuInProgressStatusRepository
    {
        public FtuInProgressStatusRepository(ICacheManager cacheMan) : base("isFtuChatInProgress", cacheMan) { }

        public override bool IsTemporaryData => false;
    }
}
