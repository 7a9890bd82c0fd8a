// Replacement of Akavache (not served by any registry): the thread-safe cache core, kept in memory and optionally mirrored to files.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Akavache.Sqlite3;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Akavache
{
    /// <summary>
    /// A cache held in memory. Values are stored as JSON text, so a read returns a fresh copy.
    /// </summary>
    public class InMemoryBlobCache : IBlobCache
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.None,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        private readonly object _lock = new object();
        private readonly Dictionary<string, CacheEntry> _entries = new Dictionary<string, CacheEntry>();
        private readonly FileEntryStore _store;

        /// <summary>
        /// Creates an empty cache kept in memory only.
        /// </summary>
        public InMemoryBlobCache()
        {
        }

        /// <summary>
        /// Creates a cache that loads its entries from <paramref name="store"/> and writes every change to it.
        /// </summary>
        private protected InMemoryBlobCache(FileEntryStore store)
        {
            // Unlike Akavache's InMemoryBlobCache, which keeps nothing on disk, this stub can be
            // built over a folder of files: it starts with the entries loaded from there, and each
            // later insert, removal or clear is also made in that folder.
            _store = store;
            foreach (var entry in store.Load())
            {
                _entries[entry.Key] = entry;
            }
        }

        /// <inheritdoc />
        public IObservable<Unit> InsertObject<T>(string key, T value, DateTimeOffset? absoluteExpiration = null)
        {
            return Run(() =>
            {
                var entry = new CacheEntry
                {
                    Key = key ?? throw new ArgumentNullException(nameof(key)),
                    Type = typeof(T).FullName,
                    CreatedAt = DateTimeOffset.Now,
                    ExpiresAt = absoluteExpiration,
                    Value = new JRaw(JsonConvert.SerializeObject(value, Settings)),
                };
                lock (_lock)
                {
                    _store?.Save(entry);
                    _entries[key] = entry;
                }
                return Unit.Default;
            });
        }

        /// <inheritdoc />
        public IObservable<T> GetObject<T>(string key)
        {
            return Run(() =>
            {
                var entry = Find(key) ?? throw new KeyNotFoundException($"The given key '{key}' was not present in the cache.");
                return JsonConvert.DeserializeObject<T>(entry.Value?.Value as string ?? "null", Settings);
            });
        }

        /// <inheritdoc />
        public IObservable<DateTimeOffset?> GetObjectCreatedAt<T>(string key)
        {
            return Run(() => Find(key)?.CreatedAt);
        }

        /// <inheritdoc />
        public IObservable<IEnumerable<string>> GetAllKeys()
        {
            return Run(() =>
            {
                lock (_lock)
                {
                    return (IEnumerable<string>)_entries.Keys.ToList().Where(k => Find(k) != null).ToList();
                }
            });
        }

        /// <inheritdoc />
        public IObservable<Unit> InvalidateObject<T>(string key)
        {
            return Run(() =>
            {
                lock (_lock)
                {
                    Remove(key);
                }
                return Unit.Default;
            });
        }

        /// <inheritdoc />
        public IObservable<Unit> InvalidateAllObjects<T>()
        {
            return Run(() =>
            {
                lock (_lock)
                {
                    foreach (var key in _entries.Values.Where(e => e.Type == typeof(T).FullName).Select(e => e.Key).ToList())
                    {
                        Remove(key);
                    }
                }
                return Unit.Default;
            });
        }

        /// <inheritdoc />
        public IObservable<Unit> InvalidateAll()
        {
            return Run(() =>
            {
                lock (_lock)
                {
                    _store?.Clear();
                    _entries.Clear();
                }
                return Unit.Default;
            });
        }

        /// <summary>
        /// The live entry under <paramref name="key"/>, or null; an expired entry is removed.
        /// </summary>
        private CacheEntry Find(string key)
        {
            lock (_lock)
            {
                if (key == null || !_entries.TryGetValue(key, out var entry))
                {
                    return null;
                }
                if (entry.ExpiresAt.HasValue && entry.ExpiresAt.Value <= DateTimeOffset.Now)
                {
                    Remove(key);
                    return null;
                }
                return entry;
            }
        }

        private void Remove(string key)
        {
            if (_entries.Remove(key))
            {
                _store?.Remove(key);
            }
        }

        private static IObservable<TResult> Run<TResult>(Func<TResult> work)
        {
            try
            {
                return Observable.Return(work());
            }
            catch (Exception e)
            {
                return Observable.Throw<TResult>(e);
            }
        }
    }

    /// <summary>
    /// One cached object: its key, stored type, times and JSON value.
    /// </summary>
    internal sealed class CacheEntry
    {
        public string Key { get; set; }
        public string Type { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
        public DateTimeOffset? ExpiresAt { get; set; }
        public JRaw Value { get; set; }
    }
}
