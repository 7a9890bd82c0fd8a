// Plain stand-in for Android's Android.OS (bundles, the UI looper and handlers, build info) (the Android host cannot run here).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    /// <summary>A key/value bag carried by intents and saved instance state.</summary>
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        /// <summary>Creates an empty bundle.</summary>
        public Bundle() { }

        /// <summary>Whether a key is present.</summary>
        public bool ContainsKey(string key) => _values.ContainsKey(key);
        /// <summary>Raw value of a key, or null.</summary>
        public object Get(string key) => _values.TryGetValue(key, out var v) ? v : null;

        /// <summary>Stores a boolean.</summary>
        public void PutBoolean(string key, bool value) => _values[key] = value;
        /// <summary>Stores an int.</summary>
        public void PutInt(string key, int value) => _values[key] = value;
        /// <summary>Stores a string.</summary>
        public void PutString(string key, string value) => _values[key] = value;

        /// <summary>Reads a boolean (false when absent).</summary>
        public bool GetBoolean(string key) => GetBoolean(key, false);
        /// <summary>Reads a boolean with a default.</summary>
        public bool GetBoolean(string key, bool defaultValue) => Get(key) is bool b ? b : defaultValue;
        /// <summary>Reads an int (0 when absent).</summary>
        public int GetInt(string key) => GetInt(key, 0);
        /// <summary>Reads an int with a default.</summary>
        public int GetInt(string key, int defaultValue) => Get(key) is int i ? i : defaultValue;
        /// <summary>Reads a string (null when absent).</summary>
        public string GetString(string key) => Get(key) as string;
        /// <summary>Reads a string with a default.</summary>
        public string GetString(string key, string defaultValue) => Get(key) as string ?? defaultValue;
    }

    /// <summary>
    /// The one UI message loop. The host program drives it from its main thread: <see cref="Prepare"/> makes the calling
    /// thread the UI thread, <see cref="Pump"/> runs what is due, <see cref="Run"/> keeps pumping for a while.
    /// Work posted from other threads (handlers, RunOnUiThread, awaits on the UI thread) waits here until pumped.
    /// </summary>
    public sealed class Looper : Java.Lang.Object
    {
        private readonly object _lock = new object();
        private readonly List<(long Due, long Seq, Action Action)> _queue = new List<(long, long, Action)>();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private readonly AutoResetEvent _posted = new AutoResetEvent(false);
        private long _seq;

        private Looper() { }

        /// <summary>The application's main (UI) looper.</summary>
        public static Looper MainLooper { get; } = new Looper();

        /// <summary>The looper of the calling thread: the main looper on the UI thread, else null.</summary>
        public static Looper MyLooper() => MainLooper.IsCurrentThread ? MainLooper : null;

        /// <summary>The UI thread (null until <see cref="Prepare"/>).</summary>
        public Thread Thread { get; private set; }

        /// <summary>True on the UI thread, or on any thread while no UI thread is set.</summary>
        public bool IsCurrentThread => Thread == null || Thread == Thread.CurrentThread;

        /// <summary>Milliseconds since the looper started (the clock of delayed posts).</summary>
        public long UptimeMillis => _clock.ElapsedMilliseconds;

        /// <summary>Number of queued items (due or not).</summary>
        public int Pending { get { lock (_lock) { return _queue.Count; } } }

        /// <summary>Makes the calling thread the UI thread; awaits on it resume through this loop.</summary>
        public void Prepare()
        {
            Thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
        }

        /// <summary>Queues an action to run on the UI loop after a delay.</summary>
        public void Post(Action action, long delayMillis = 0)
        {
            lock (_lock)
            {
                _queue.Add((UptimeMillis + Math.Max(0, delayMillis), _seq++, action));
            }
            _posted.Set();
        }

        /// <summary>Removes queued runs of an action.</summary>
        public void RemoveCallbacks(Action action)
        {
            lock (_lock)
            {
                _queue.RemoveAll(q => q.Action == action);
            }
        }

        /// <summary>Runs the queued actions that are due, in order, including ones they post (at most 1000, so work that
        /// keeps re-posting itself cannot hang the host); returns how many ran.</summary>
        public int Pump()
        {
            int count = 0;
            while (count < 1000)
            {
                Action next = null;
                lock (_lock)
                {
                    long now = UptimeMillis;
                    int best = -1;
                    for (int i = 0; i < _queue.Count; i++)
                    {
                        if (_queue[i].Due <= now && (best < 0 || _queue[i].Due < _queue[best].Due || (_queue[i].Due == _queue[best].Due && _queue[i].Seq < _queue[best].Seq)))
                        {
                            best = i;
                        }
                    }
                    if (best < 0)
                    {
                        return count;
                    }
                    next = _queue[best].Action;
                    _queue.RemoveAt(best);
                }
                count++;
                next();
            }
            return count;
        }

        /// <summary>Pumps the loop for the given time, running work as it becomes due or is posted.</summary>
        public void Run(TimeSpan duration) => RunUntil(() => false, duration);

        /// <summary>Pumps until the condition holds (checked after each pump) or the timeout passes; returns the condition.</summary>
        public bool RunUntil(Func<bool> condition, TimeSpan timeout)
        {
            long end = UptimeMillis + (long)timeout.TotalMilliseconds;
            while (true)
            {
                Pump();
                if (condition())
                {
                    return true;
                }
                long left = end - UptimeMillis;
                if (left <= 0)
                {
                    return false;
                }
                _posted.WaitOne((int)Math.Min(left, 10));
            }
        }

        private sealed class LooperSynchronizationContext : SynchronizationContext
        {
            private readonly Looper _looper;
            public LooperSynchronizationContext(Looper looper) { _looper = looper; }
            public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (_looper.IsCurrentThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    _looper.Post(() => { try { d(state); } finally { done.Set(); } });
                    done.Wait();
                }
            }
            public override SynchronizationContext CreateCopy() => this;
        }
    }

    /// <summary>Posts work to a looper (the main one unless given).</summary>
    public class Handler : Java.Lang.Object
    {
        private readonly Looper _looper;

        /// <summary>A handler on the main looper.</summary>
        public Handler() : this(Looper.MainLooper) { }
        /// <summary>A handler on the given looper.</summary>
        public Handler(Looper looper) { _looper = looper ?? Looper.MainLooper; }

        /// <summary>Queues an action.</summary>
        public bool Post(Action action) { _looper.Post(action); return true; }
        /// <summary>Queues an action after a delay in milliseconds.</summary>
        public bool PostDelayed(Action action, long delayMillis) { _looper.Post(action, delayMillis); return true; }
        /// <summary>Removes queued runs of an action.</summary>
        public void RemoveCallbacks(Action action) => _looper.RemoveCallbacks(action);
    }

    /// <summary>Android API levels.</summary>
    public enum BuildVersionCodes
    {
        JellyBeanMr1 = 17, Lollipop = 21, N = 24, O = 26
    }

    /// <summary>Information about the (pretend) device build.</summary>
    public static class Build
    {
        /// <summary>Version information.</summary>
        public static class VERSION
        {
            /// <summary>The API level this stand-in acts as: Android 8.0 (26).</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.O;
        }
    }
}
