// Replaces the maker's missing Teltetec.Core.Infrastructure.Environment.ILastKnownLanguage, LastKnownLanguage
// and their repository.
using System.Threading.Tasks;
using Teltetec.Core.Infrastructure.Caching;
using Teltetec.Core.Infrastructure.Config;
using Teltetec.Core.Infrastructure.Logging;

namespace Teltetec.Core.Infrastructure.Environment
{
    /// <summary>
    /// Notices when the phone's language has changed since the app last looked.
    /// </summary>
    public interface ILastKnownLanguage
    {
        /// <summary>
        /// Compares with the stored language; when it differs, stores the new one and raises
        /// <see cref="UserLanguageChangedEvent"/>.
        /// </summary>
        Task CheckIfLanguageChanged(string languageVariant);
    }

    /// <summary>
    /// Stores the last language seen.
    /// </summary>
    public interface ILastKnownLanguageRepository : IRepository<string>
    {
    }

    /// <summary>
    /// Keeps the last language under "lastKnownLanguage" in the persistent cache.
    /// </summary>
    public class LastKnownLanguageRepository : RepositoryBase<string>, ILastKnownLanguageRepository
    {
        /// <summary>Creates the repository.</summary>
        public LastKnownLanguageRepository(ICacheManager cacheManager) : base("lastKnownLanguage", cacheManager)
        {
        }

        /// <inheritdoc />
        public override bool IsTemporaryData => false;
    }

    /// <summary>
    /// <see cref="ILastKnownLanguage"/> over its repository. The first language seen is stored
    /// without an event (nothing was cached in another language yet).
    /// </summary>
    public class LastKnownLanguage : ILastKnownLanguage
    {
        private readonly ILastKnownLanguageRepository _repository;

        /// <summary>Creates the checker.</summary>
        public LastKnownLanguage(ILastKnownLanguageRepository repository)
        {
            _repository = repository;
        }

        /// <inheritdoc />
        public async Task CheckIfLanguageChanged(string languageVariant)
        {
            var last = await _repository.Load();
            if (last == languageVariant)
            {
                return;
            }
            await _repository.Save(languageVariant);
            if (last != null)
            {
                Logger.Info($"Language changed from {last} to {languageVariant}");
                EventBus.EventBus.Raise(new UserLanguageChangedEvent(last, languageVariant));
            }
        }
    }
}
