// Replaces the maker's missing repositories of Teltetec.Core.Domain.SearchBrowse registered in Raldalia.Application
// DependencyRegister: recent searches (used by the search screen), and the home content, recent activity
// and recommendations stores (registered only).
using System.Collections.Generic;
using Teltetec.Core.Domain.SearchBrowse.Model;
using Teltetec.Core.Infrastructure.Caching;
using Teltetec.Core.Infrastructure.CoreTypes;

namespace Teltetec.Core.Domain.SearchBrowse
{
    /// <summary>The results the user picked from searches, most recent first.</summary>
    public interface IRecentSearchesRepository : IRepository<List<SearchResult>>
    {
    }

    /// <summary>
    /// Keeps the recent searches in the cache under "recentSearches"; they stay across sessions.
    /// </summary>
    public class RecentSearchesRepository : RepositoryBase<List<SearchResult>>, IRecentSearchesRepository
    {
        /// <summary>Creates the repository.</summary>
        public RecentSearchesRepository(ICacheManager cacheManager) : base("recentSearches", cacheManager)
        {
        }

        /// <inheritdoc />
        public override bool IsTemporaryData => false;
    }

    /// <summary>The last home view content, kept for showing before a refresh arrives.</summary>
    public interface IHomeContentStore : IRepository<ContentGroupHolder>
    {
    }

    /// <summary>Keeps the home content in the cache under "homeContent".</summary>
    public class HomeContentStore : RepositoryBase<ContentGroupHolder>, IHomeContentStore
    {
        /// <summary>Creates the store.</summary>
        public HomeContentStore(ICacheManager cacheManager) : base("homeContent", cacheManager)
        {
        }
    }

    /// <summary>Content the user played recently, most recent first.</summary>
    public interface IRecentActivityRepository : IRepository<List<ServiceContent>>
    {
    }

    /// <summary>Keeps the recent activity in the cache under "recentActivity".</summary>
    public class RecentActivityRepository : RepositoryBase<List<ServiceContent>>, IRecentActivityRepository
    {
        /// <summary>Creates the repository.</summary>
        public RecentActivityRepository(ICacheManager cacheManager) : base("recentActivity", cacheManager)
        {
        }
    }

    /// <summary>The last recommendations received.</summary>
    public interface IRecommendationsRepository : IRepository<Recommendations>
    {
    }

    /// <summary>Keeps the recommendations in the cache under "recommendations".</summary>
    public class RecommendationsRepository : RepositoryBase<Recommendations>, IRecommendationsRepository
    {
        /// <summary>Creates the repository.</summary>
        public RecommendationsRepository(ICacheManager cacheManager) : base("recommendations", cacheManager)
        {
        }
    }
}
