/*
 * Persists FtuProgress snapshots through the shared repository base under the cache key
 * ftuFlowProgress, with the data marked as not temporary.
 */
using Teltetec.Core.Infrastructure.Caching;

namespace Raldalia.Core.Domain.Ftu.Model
{
    public interface IFtuStateRepository: IRepository<FtuProgress> { }

    public class FtuStateRepository : RepositoryBase<FtuProgress>, IFtuStateRepository
    {
        public FtuStateRepository(ICacheManager cacheMan) : base("ftuFlowProgress", cacheMan) { }

        public override bool IsTemporaryData => false;
    }
}
