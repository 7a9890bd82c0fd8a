// Replaces the maker's missing Teltetec.Core.Infrastructure.Logging.Timer and TimerKey.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Teltetec.Core.Infrastructure.Logging
{
    /// <summary>
    /// Names of the app's timers. All but <see cref="AndroidApplicationStart"/> measure from launch
    /// unless started themselves.
    /// </summary>
    public enum TimerKey
    {
        /// <summary>Started when the platform creates the app.</summary>
        AndroidApplicationStart,
        /// <summary>Launch to now.</summary>
        ColdLaunch,
        /// <summary>Launch to the first screen.</summary>
        Startup,
        /// <summary>Launch to the first set-up screen.</summary>
        StartUpTimer,
        /// <summary>Launch to home.</summary>
        AppStartup
    }

    /// <summary>
    /// Named stopwatches for start-up timing. A key that was never started reads the time since the
    /// first timer was started (launch), or since the process started.
    /// </summary>
    public static class Timer
    {
        private static readonly Dictionary<TimerKey, Stopwatch> Running = new Dictionary<TimerKey, Stopwatch>();
        private static readonly HashSet<TimerKey> Stopped = new HashSet<TimerKey>();
        private static Stopwatch _launch;

        /// <summary>Starts (or restarts) the timer.</summary>
        public static void StartTimer(TimerKey key)
        {
            lock (Running)
            {
                var stopwatch = Stopwatch.StartNew();
                Running[key] = stopwatch;
                Stopped.Remove(key);
                _launch = _launch ?? stopwatch;
            }
        }

        /// <summary>Milliseconds on the timer.</summary>
        public static long GetElapsedMilliseconds(TimerKey key)
        {
            lock (Running)
            {
                if (Running.TryGetValue(key, out var stopwatch) || (stopwatch = _launch) != null)
                {
                    return stopwatch.ElapsedMilliseconds;
                }
            }
            return (long)(DateTime.Now - Process.GetCurrentProcess().StartTime).TotalMilliseconds;
        }

        /// <summary>Logs the time on the timer under <paramref name="label"/>; only the first stop counts.</summary>
        public static void StopTimer(TimerKey key, string label)
        {
            lock (Running)
            {
                if (!Stopped.Add(key))
                {
                    return;
                }
            }
            var elapsed = GetElapsedMilliseconds(key);
            lock (Running)
            {
                Running.Remove(key);
            }
            Logger.Info($"Timer {key} ({label}): {elapsed} ms");
        }
    }
}
