// Replaces the maker's missing Teltetec.Core.Infrastructure.Exceptions.IExceptionCatcher and ExceptionCatcher.
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Teltetec.Core.Infrastructure.Caching;
using Teltetec.Core.Infrastructure.Logging;

namespace Teltetec.Core.Infrastructure.Exceptions
{
    /// <summary>
    /// Keeps crash reports over a restart and logs them at the next launch.
    /// </summary>
    public interface IExceptionCatcher
    {
        /// <summary>Stores an exception (called when the app is about to die of it).</summary>
        Task StoreException(Exception exception);

        /// <summary>Writes the stored exceptions to the log and forgets them.</summary>
        Task LogStoredExceptions();
    }

    /// <summary>
    /// Stores crash reports in the persistent cache.
    /// </summary>
    public class ExceptionCatcher : IExceptionCatcher
    {
        private const string Key = "storedExceptions";
        private static readonly object Sync = new object();
        private readonly ICacheManager _cacheManager;

        /// <summary>Creates the catcher.</summary>
        public ExceptionCatcher(ICacheManager cacheManager)
        {
            _cacheManager = cacheManager;
        }

        /// <inheritdoc />
        public async Task StoreException(Exception exception)
        {
            var stored = await LoadAsync();
            stored.Add($"{DateTimeOffset.Now:O} {exception}");
            // Runs while the app may be dying: write straight away.
            lock (Sync)
            {
                _cacheManager.PersistentCache.InsertObject(Key, stored).Wait();
            }
        }

        /// <inheritdoc />
        public async Task LogStoredExceptions()
        {
            var stored = await LoadAsync();
            foreach (var report in stored)
            {
                Logger.Error($"Exception stored at the last crash: {report}");
            }
            if (stored.Count > 0)
            {
                await _cacheManager.PersistentCache.InvalidateObject<List<string>>(Key);
            }
        }

        private async Task<List<string>> LoadAsync()
        {
            try
            {
                return await _cacheManager.PersistentCache.GetObject<List<string>>(Key) ?? new List<string>();
            }
            catch (KeyNotFoundException)
            {
                return new List<string>();
            }
        }
    }
}
