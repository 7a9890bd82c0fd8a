// Replaces the maker's missing Teltetec.Core.Infrastructure.Api.ServerTime.
using System;

namespace Teltetec.Core.Infrastructure.Api
{
    /// <summary>
    /// The server's clock as the app knows it: the device clock plus the offset learnt from the
    /// Date headers of API responses.
    /// </summary>
    public static class ServerTime
    {
        private static long _offsetTicks;

        /// <summary>Server minus device time.</summary>
        public static TimeSpan Offset
        {
            get => TimeSpan.FromTicks(System.Threading.Interlocked.Read(ref _offsetTicks));
            set => System.Threading.Interlocked.Exchange(ref _offsetTicks, value.Ticks);
        }

        /// <summary>The current time on the server's clock.</summary>
        public static DateTimeOffset UtcNow => DateTimeOffset.UtcNow + Offset;
    }
}
