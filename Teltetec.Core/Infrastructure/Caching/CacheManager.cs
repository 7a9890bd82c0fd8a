// Replaces the maker's missing Teltetec.Core.Infrastructure.Caching.ICacheManager and CacheManager
// (over the Akavache replacement in stubs/Akavache).
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using Teltetec.Core.Infrastructure.Logging;

namespace Teltetec.Core.Infrastructure.Caching
{
    /// <summary>
    /// The app's caches: <see cref="Cache"/> for data that may be thrown away (wiped by
    /// <see cref="ClearCache"/> on sign-in, sign-out and language change), <see cref="PersistentCache"/>
    /// for data kept across those, and <see cref="SecureCache"/> for credentials.
    /// </summary>
    public interface ICacheManager
    {
        /// <summary>The normal cache.</summary>
        IBlobCache Cache { get; }

        /// <summary>The cache that <see cref="ClearCache"/> leaves alone.</summary>
        IBlobCache PersistentCache { get; }

        /// <summary>The cache for secrets; wiped only by <see cref="ClearSecureCache"/>.</summary>
        IBlobCache SecureCache { get; }

        /// <summary>
        /// Returns the value under <paramref name="key"/> in <see cref="Cache"/>, fetching and storing a new
        /// one when there is none or <paramref name="fetchPredicate"/> says the stored one (given its
        /// creation time) is due for a refetch. A failed fetch falls back to the stored value, if any.
        /// </summary>
        Task<T> GetAndFetchLatest<T>(string key, Func<Task<T>> fetchFunc, Func<DateTimeOffset, bool> fetchPredicate = null, DateTimeOffset? absoluteExpiration = null);

        /// <summary>Empties the normal cache (and the in-memory one).</summary>
        void ClearCache();

        /// <summary>Empties the secure cache.</summary>
        void ClearSecureCache();
    }

    /// <summary>
    /// <see cref="ICacheManager"/> over Akavache's shared caches: LocalMachine (normal), UserAccount
    /// (persistent) and Secure. The state lives in those statics, so any instance will do.
    /// </summary>
    public class CacheManager : ICacheManager
    {
        /// <inheritdoc />
        public IBlobCache Cache => BlobCache.LocalMachine;

        /// <inheritdoc />
        public IBlobCache PersistentCache => BlobCache.UserAccount;

        /// <inheritdoc />
        public IBlobCache SecureCache => BlobCache.Secure;

        /// <inheritdoc />
        public async Task<T> GetAndFetchLatest<T>(string key, Func<Task<T>> fetchFunc, Func<DateTimeOffset, bool> fetchPredicate = null, DateTimeOffset? absoluteExpiration = null)
        {
            var createdAt = await Cache.GetObjectCreatedAt<T>(key);
            if (createdAt.HasValue && fetchPredicate != null && !fetchPredicate(createdAt.Value))
            {
                try
                {
                    return await Cache.GetObject<T>(key);
                }
                catch (KeyNotFoundException)
                {
                    // Expired between the two reads: fetch below.
                }
            }

            try
            {
                var fresh = await fetchFunc();
                if (fresh != null)
                {
                    await Cache.InsertObject(key, fresh, absoluteExpiration);
                    return fresh;
                }
            }
            catch (Exception ex) when (createdAt.HasValue)
            {
                Logger.Warning($"Fetching {key} failed, using the cached copy: {ex.Message}");
            }

            try
            {
                return await Cache.GetObject<T>(key);
            }
            catch (KeyNotFoundException)
            {
                return default(T);
            }
        }

        /// <inheritdoc />
        public void ClearCache()
        {
            Logger.Debug("Clearing the cache");
            Cache.InvalidateAll().DefaultIfEmpty().Wait();
            BlobCache.InMemory.InvalidateAll().DefaultIfEmpty().Wait();
        }

        /// <inheritdoc />
        public void ClearSecureCache()
        {
            Logger.Debug("Clearing the secure cache");
            SecureCache.InvalidateAll().DefaultIfEmpty().Wait();
        }
    }
}
