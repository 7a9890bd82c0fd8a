// Replaces the maker's missing Teltetec.Core.Infrastructure.Logging.InMemoryLogWriter.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Teltetec.Core.Infrastructure.Logging
{
    /// <summary>
    /// Keeps the most recent log lines at or above a level in memory (for sending to the cloud) and
    /// hands each line to a callback.
    /// </summary>
    public class InMemoryLogWriter : ILogWriter
    {
        private const int Capacity = 5000;
        private readonly LinkedList<string> _lines = new LinkedList<string>();
        private readonly LogLevel _minimumLevel;
        private readonly Action<string> _onLine;

        /// <summary>Creates the writer.</summary>
        public InMemoryLogWriter(LogLevel minimumLevel, Action<string> onLine)
        {
            _minimumLevel = minimumLevel;
            _onLine = onLine;
        }

        /// <inheritdoc />
        public void Write(LogLevel level, string message)
        {
            if (level < _minimumLevel)
            {
                return;
            }
            var line = $"{DateTimeOffset.Now:yyyy-MM-dd HH:mm:ss.fff zzz} {level.ToString().ToUpperInvariant()} [{Thread.CurrentThread.ManagedThreadId}] {message}";
            lock (_lines)
            {
                _lines.AddLast(line);
                if (_lines.Count > Capacity)
                {
                    _lines.RemoveFirst();
                }
            }
            _onLine?.Invoke(line);
        }

        /// <summary>The kept lines, oldest first, one per line.</summary>
        public string GetLog()
        {
            lock (_lines)
            {
                return string.Join("\n", _lines);
            }
        }
    }
}
