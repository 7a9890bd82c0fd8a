// Replaces the maker's missing Teltetec.Core.Infrastructure.Utilities.Time.ICooldownTimer and CooldownTimer.
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Teltetec.Core.Infrastructure.Utilities.Time
{
    /// <summary>
    /// A debounce: <see cref="Wait"/> completes once events have stopped arriving for a while.
    /// </summary>
    public interface ICooldownTimer
    {
        /// <summary>Marks that an event arrived.</summary>
        void Receive();

        /// <summary>
        /// Completes when no event has arrived for the cool-down time, or when the longest wait
        /// since the first unanswered event has passed.
        /// </summary>
        Task Wait();
    }

    /// <summary>
    /// Debounce with a cool-down and a longest wait.
    /// </summary>
    public class CooldownTimer : ICooldownTimer
    {
        private readonly object _sync = new object();
        private readonly TimeSpan _cooldown;
        private readonly TimeSpan _maxWait;
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private TimeSpan _lastReceived = TimeSpan.MinValue;
        private TimeSpan _firstPending = TimeSpan.MinValue;

        /// <summary>Defaults used when built by IoC: 111 ms cool-down, 250 ms longest wait.</summary>
        public CooldownTimer() : this(TimeSpan.FromMilliseconds(111), TimeSpan.FromMilliseconds(250))
        {
        }

        /// <summary>Creates the timer.</summary>
        public CooldownTimer(TimeSpan cooldown, TimeSpan maxWait)
        {
            _cooldown = cooldown;
            _maxWait = maxWait;
        }

        /// <inheritdoc />
        public void Receive()
        {
            lock (_sync)
            {
                _lastReceived = _clock.Elapsed;
                if (_firstPending == TimeSpan.MinValue)
                {
                    _firstPending = _lastReceived;
                }
            }
        }

        /// <inheritdoc />
        public async Task Wait()
        {
            while (true)
            {
                TimeSpan delay;
                lock (_sync)
                {
                    var now = _clock.Elapsed;
                    if (_lastReceived == TimeSpan.MinValue)
                    {
                        return;
                    }
                    var quietLeft = _lastReceived + _cooldown - now;
                    var maxLeft = _firstPending + _maxWait - now;
                    delay = quietLeft < maxLeft ? quietLeft : maxLeft;
                    if (delay <= TimeSpan.Zero)
                    {
                        _firstPending = TimeSpan.MinValue;
                        return;
                    }
                }
                await Task.Delay(delay).ConfigureAwait(false);
            }
        }
    }
}
