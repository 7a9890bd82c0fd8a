// Replaces the maker's missing Teltetec.ApplicationHelpers.Threading IBackgroundThreading and BackgroundThreading
// (written from their callers in Raldalia.Application).
using System;
using System.Threading.Tasks;
using Teltetec.Core.Infrastructure.Logging;

namespace Teltetec.ApplicationHelpers.Threading
{
    /// <summary>Runs work off the UI thread without the caller waiting for it.</summary>
    public interface IBackgroundThreading
    {
        /// <summary>Starts the work on the thread pool; exceptions are logged.</summary>
        void ToBackground(Action work);

        /// <summary>Starts the asynchronous work on the thread pool; exceptions are logged.</summary>
        void ToBackground(Func<Task> work);
    }

    /// <summary><see cref="IBackgroundThreading"/> on the thread pool (fire and forget).</summary>
    public class BackgroundThreading : IBackgroundThreading
    {
        /// <inheritdoc/>
        public void ToBackground(Action work)
        {
            ToBackground(() =>
            {
                work();
                return Task.CompletedTask;
            });
        }

        /// <inheritdoc/>
        public void ToBackground(Func<Task> work)
        {
            Task.Run(async () =>
            {
                try
                {
                    await work();
                }
                catch (Exception exception)
                {
                    Logger.Error("Background work failed: " + exception);
                }
            });
        }
    }
}
