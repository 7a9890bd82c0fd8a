// Replaces the maker's missing Teltetec.DroidHelpers.AndroidExceptionHandler.
using System;
using System.Threading.Tasks;
using Teltetec.Core.Infrastructure.Logging;

namespace Teltetec.DroidHelpers
{
    /// <summary>
    /// Routes exceptions nobody caught into the log: unhandled exceptions of any thread, and exceptions of tasks
    /// nobody awaited (these are then marked observed, so they do not end the process).
    /// </summary>
    public static class AndroidExceptionHandler
    {
        private static readonly object _lock = new object();
        private static bool _registered;

        /// <summary>Hooks the handlers (once; later calls do nothing).</summary>
        public static void RegisterForExceptions()
        {
            lock (_lock)
            {
                if (_registered)
                {
                    return;
                }

                _registered = true;
            }

            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
                Logger.Error($"Unhandled exception{(e.IsTerminating ? " (terminating)" : string.Empty)}: {e.ExceptionObject}");
            TaskScheduler.UnobservedTaskException += (sender, e) =>
            {
                Logger.Error($"Unobserved task exception: {e.Exception}");
                e.SetObserved();
            };
        }
    }
}
