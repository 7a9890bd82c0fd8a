// Replaces the maker's missing Teltetec.Core.Infrastructure.Logging.Logger, ILogWriter and LogLevel.
using Teltetec.Core.Infrastructure.EventBus;

namespace Teltetec.Core.Infrastructure.Logging
{
    /// <summary>
    /// Severity of a log line.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>Detail for developers.</summary>
        Debug,
        /// <summary>Normal events.</summary>
        Info,
        /// <summary>Something went wrong but the app carries on.</summary>
        Warning,
        /// <summary>A failure.</summary>
        Error
    }

    /// <summary>
    /// Where log lines go.
    /// </summary>
    public interface ILogWriter
    {
        /// <summary>Writes one message.</summary>
        void Write(LogLevel level, string message);
    }

    /// <summary>
    /// The app's log. Lines go to the writer set with <see cref="SetLogWriter"/> (none: dropped).
    /// As an event listener it logs each domain event's log message.
    /// </summary>
    public class Logger : IEventListener
    {
        private volatile ILogWriter _writer;

        /// <summary>The one logger.</summary>
        public static Logger Instance { get; } = new Logger();

        /// <summary>The current writer, or null.</summary>
        public ILogWriter LogWriter => _writer;

        /// <summary>Sends all further lines to <paramref name="writer"/>.</summary>
        public void SetLogWriter(ILogWriter writer)
        {
            _writer = writer;
        }

        /// <summary>Logs at debug level.</summary>
        public static void Debug(string message) => Instance.Write(LogLevel.Debug, message);

        /// <summary>Logs at info level.</summary>
        public static void Info(string message) => Instance.Write(LogLevel.Info, message);

        /// <summary>Logs a warning.</summary>
        public static void Warning(string message) => Instance.Write(LogLevel.Warning, message);

        /// <summary>Logs an error.</summary>
        public static void Error(string message) => Instance.Write(LogLevel.Error, message);

        /// <summary>Writes a line; a failing writer never breaks the caller.</summary>
        public void Write(LogLevel level, string message)
        {
            try
            {
                _writer?.Write(level, message);
            }
            catch
            {
                // Logging must not throw into the code that logs.
            }
        }

        /// <inheritdoc />
        public void OnEvent(IDomainEvent domainEvent)
        {
            var message = domainEvent.CreateLogMessage();
            if (message != null)
            {
                Info($"[{domainEvent.GetType().Name}] {message}");
            }
        }
    }
}
