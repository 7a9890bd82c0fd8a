// Replaces the maker's missing Teltetec.Core.Infrastructure.Caching.IRepository and RepositoryBase.
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;

namespace Teltetec.Core.Infrastructure.Caching
{
    /// <summary>
    /// Stores one value of <typeparamref name="T"/>.
    /// </summary>
    public interface IRepository<T>
    {
        /// <summary>The stored value, or default when there is none.</summary>
        Task<T> Load();

        /// <summary>Stores the value, replacing any before it.</summary>
        Task Save(T value);

        /// <summary>Removes the stored value.</summary>
        Task Delete();
    }

    /// <summary>
    /// A repository keeping its value in the cache under a fixed key (or key + "_" + suffix).
    /// Temporary data goes to the normal cache, which sign-in, sign-out and language changes wipe;
    /// other data goes to the persistent cache.
    /// </summary>
    public abstract class RepositoryBase<T> : IRepository<T>
    {
        /// <summary>Creates the repository.</summary>
        protected RepositoryBase(string key, ICacheManager cacheManager)
        {
            Key = key;
            CacheManager = cacheManager;
        }

        /// <summary>The cache key.</summary>
        protected string Key { get; }

        /// <summary>The caches.</summary>
        protected ICacheManager CacheManager { get; }

        /// <summary>True (default) when the value may be thrown away with the normal cache.</summary>
        public virtual bool IsTemporaryData => true;

        private IBlobCache Store => IsTemporaryData ? CacheManager.Cache : CacheManager.PersistentCache;

        /// <inheritdoc />
        public Task<T> Load() => Load(null);

        /// <summary>The value stored under the key with <paramref name="keySuffix"/>, or default.</summary>
        public async Task<T> Load(string keySuffix)
        {
            try
            {
                return await Store.GetObject<T>(KeyFor(keySuffix));
            }
            catch (KeyNotFoundException)
            {
                return default(T);
            }
        }

        /// <inheritdoc />
        public Task Save(T value) => Save(value, null);

        /// <summary>Stores the value under the key with <paramref name="keySuffix"/>.</summary>
        public async Task Save(T value, string keySuffix)
        {
            await Store.InsertObject(KeyFor(keySuffix), value);
        }

        /// <inheritdoc />
        public Task Delete() => Delete(null);

        /// <summary>Removes the value stored under the key with <paramref name="keySuffix"/>.</summary>
        public async Task Delete(string keySuffix)
        {
            await Store.InvalidateObject<T>(KeyFor(keySuffix)).DefaultIfEmpty();
        }

        private string KeyFor(string keySuffix) => string.IsNullOrEmpty(keySuffix) ? Key : Key + "_" + keySuffix;
    }
}
