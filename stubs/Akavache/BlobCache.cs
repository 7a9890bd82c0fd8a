// Replacement of Akavache (not served by any registry): the blob cache API the app uses (BlobCache, IBlobCache, object extensions).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Akavache.Sqlite3;

namespace Akavache
{
    /// <summary>
    /// A key/object cache. Objects are kept as JSON; every call does its work at once and returns an observable
    /// that yields the result (or the error, e.g. <see cref="KeyNotFoundException"/> for a missing or expired key).
    /// </summary>
    public interface IBlobCache
    {
        /// <summary>
        /// Stores <paramref name="value"/> under <paramref name="key"/>, replacing any entry, until
        /// <paramref name="absoluteExpiration"/> (null: no expiry).
        /// </summary>
        IObservable<Unit> InsertObject<T>(string key, T value, DateTimeOffset? absoluteExpiration = null);

        /// <summary>
        /// Reads the object under <paramref name="key"/>; fails with <see cref="KeyNotFoundException"/> when it is missing or expired.
        /// </summary>
        IObservable<T> GetObject<T>(string key);

        /// <summary>
        /// When the entry under <paramref name="key"/> was written, or null when there is none.
        /// </summary>
        IObservable<DateTimeOffset?> GetObjectCreatedAt<T>(string key);

        /// <summary>
        /// The keys of all entries that have not expired.
        /// </summary>
        IObservable<IEnumerable<string>> GetAllKeys();

        /// <summary>
        /// Removes the entry under <paramref name="key"/>, if any.
        /// </summary>
        IObservable<Unit> InvalidateObject<T>(string key);

        /// <summary>
        /// Removes every entry stored as type <typeparamref name="T"/>.
        /// </summary>
        IObservable<Unit> InvalidateAllObjects<T>();

        /// <summary>
        /// Removes every entry.
        /// </summary>
        IObservable<Unit> InvalidateAll();
    }

    /// <summary>
    /// A cache for secrets such as credentials (its files are readable by the user only).
    /// </summary>
    public interface ISecureBlobCache : IBlobCache
    {
    }

    /// <summary>
    /// The application's shared caches. Persistent ones keep one JSON file per key in
    /// <c>$RALDALIA_DATA_DIR/&lt;cache name&gt;</c>, by default <c>&lt;local application data&gt;/&lt;ApplicationName&gt;/&lt;cache name&gt;</c>.
    /// </summary>
    public static class BlobCache
    {
        private static readonly Lazy<IBlobCache> _localMachine = new Lazy<IBlobCache>(() => new SQLitePersistentBlobCache(CacheDirectory("LocalMachine")));
        private static readonly Lazy<IBlobCache> _userAccount = new Lazy<IBlobCache>(() => new SQLitePersistentBlobCache(CacheDirectory("UserAccount")));
        private static readonly Lazy<ISecureBlobCache> _secure = new Lazy<ISecureBlobCache>(() => new SecureBlobCache(CacheDirectory("Secure")));
        private static readonly Lazy<IBlobCache> _inMemory = new Lazy<IBlobCache>(() => new InMemoryBlobCache());
        private static string _applicationName;

        /// <summary>
        /// Names the default data folder; set it before the first use of a persistent cache.
        /// Defaults to the entry assembly's name.
        /// </summary>
        public static string ApplicationName
        {
            get { return _applicationName ?? Assembly.GetEntryAssembly()?.GetName().Name ?? "Akavache"; }
            set { _applicationName = value; }
        }

        /// <summary>
        /// Persistent cache for the application's data.
        /// </summary>
        public static IBlobCache LocalMachine => _localMachine.Value;

        /// <summary>
        /// Persistent cache for the user's settings.
        /// </summary>
        public static IBlobCache UserAccount => _userAccount.Value;

        /// <summary>
        /// Persistent cache for secrets, in a folder only the user can read.
        /// </summary>
        public static ISecureBlobCache Secure => _secure.Value;

        /// <summary>
        /// Cache kept in memory only, lost when the process ends.
        /// </summary>
        public static IBlobCache InMemory => _inMemory.Value;

        private static string CacheDirectory(string cacheName)
        {
            var root = Environment.GetEnvironmentVariable("RALDALIA_DATA_DIR");
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), ApplicationName);
            }
            return Path.Combine(root, cacheName);
        }
    }

    /// <summary>
    /// Read-or-create helpers over <see cref="IBlobCache"/>.
    /// </summary>
    public static class JsonSerializationMixin
    {
        /// <summary>
        /// Returns the object under <paramref name="key"/>; when missing or expired, stores and returns <paramref name="createFunc"/>'s result.
        /// </summary>
        public static IObservable<T> GetOrCreateObject<T>(this IBlobCache cache, string key, Func<T> createFunc, DateTimeOffset? absoluteExpiration = null)
        {
            return cache.GetObject<T>(key).Catch<T, KeyNotFoundException>(_ =>
            {
                var value = createFunc();
                return cache.InsertObject(key, value, absoluteExpiration).Select(__ => value);
            });
        }

        /// <summary>
        /// Returns the object under <paramref name="key"/>; when missing or expired, awaits <paramref name="fetchFunc"/>,
        /// stores its result until <paramref name="absoluteExpiration"/> and returns it. A failed fetch stores nothing.
        /// </summary>
        public static IObservable<T> GetOrFetchObject<T>(this IBlobCache cache, string key, Func<Task<T>> fetchFunc, DateTimeOffset? absoluteExpiration = null)
        {
            return cache.GetObject<T>(key).Catch<T, KeyNotFoundException>(_ =>
                Observable.FromAsync(fetchFunc).SelectMany(value => cache.InsertObject(key, value, absoluteExpiration).Select(__ => value)));
        }
    }
}
