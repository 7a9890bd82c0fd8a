// Replaces the maker's missing Teltetec.Core.Infrastructure.Utilities.Time.IServerTimeRepository and ServerTimeRepository.
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Caching;

namespace Teltetec.Core.Infrastructure.Utilities.Time
{
    /// <summary>
    /// The server clock at the moment it was read.
    /// </summary>
    public class ServerTimeInfo
    {
        /// <summary>Creates the reading.</summary>
        public ServerTimeInfo(TimeSpan offset)
        {
            Offset = offset;
            UtcNow = DateTimeOffset.UtcNow + offset;
        }

        /// <summary>Server minus device time.</summary>
        public TimeSpan Offset { get; }

        /// <summary>Server time when read.</summary>
        public DateTimeOffset UtcNow { get; }
    }

    /// <summary>
    /// Keeps the offset between the server's and the device's clocks.
    /// </summary>
    public interface IServerTimeRepository
    {
        /// <summary>The server clock now (from the stored offset).</summary>
        Task<ServerTimeInfo> Load();

        /// <summary>Stores a newly learnt offset and applies it to <see cref="ServerTime"/>.</summary>
        Task Save(TimeSpan offset);
    }

    /// <summary>
    /// Keeps the offset in the persistent cache, so <see cref="ServerTime"/> is right from launch.
    /// </summary>
    public class ServerTimeRepository : IServerTimeRepository
    {
        private const string Key = "serverTimeOffset";
        private readonly ICacheManager _cacheManager;
        private bool _loaded;

        /// <summary>Creates the repository.</summary>
        public ServerTimeRepository(ICacheManager cacheManager)
        {
            _cacheManager = cacheManager;
        }

        /// <inheritdoc />
        public async Task<ServerTimeInfo> Load()
        {
            if (!_loaded)
            {
                try
                {
                    ServerTime.Offset = TimeSpan.FromTicks(await _cacheManager.PersistentCache.GetObject<long>(Key));
                }
                catch (KeyNotFoundException)
                {
                    // Nothing learnt yet: the device clock is all there is.
                }
                _loaded = true;
            }
            return new ServerTimeInfo(ServerTime.Offset);
        }

        /// <inheritdoc />
        public async Task Save(TimeSpan offset)
        {
            ServerTime.Offset = offset;
            _loaded = true;
            await _cacheManager.PersistentCache.InsertObject(Key, offset.Ticks);
        }
    }
}
