// Replaces the maker's missing Teltetec.Core.Infrastructure.Utilities.Extensions task helpers.
using System;
using System.Threading;
using System.Threading.Tasks;
using Teltetec.Core.Infrastructure.Logging;

namespace Teltetec.Core.Infrastructure.Utilities.Extensions
{
    /// <summary>
    /// Fire-and-forget and time-out helpers for tasks.
    /// </summary>
    public static class TaskExtensions
    {
        /// <summary>Lets the task run on unobserved, logging it as an error if it fails.</summary>
        public static void AndLogExceptions(this Task task)
        {
            task?.ContinueWith(t => Logger.Error($"Background task failed: {t.Exception?.GetBaseException()}"),
                CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Default);
        }

        /// <summary>
        /// Drops the task's result: it runs on, and a failure is observed (and logged at debug level)
        /// rather than left unobserved.
        /// </summary>
        public static void IgnoreResult(this Task task)
        {
            task?.ContinueWith(t => Logger.Debug($"Ignored task failed: {t.Exception?.GetBaseException().Message}"),
                CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Default);
        }

        /// <summary>
        /// Waits for the task for at most <paramref name="timeout"/>; on time-out cancels
        /// <paramref name="cts"/> (if given) and throws <see cref="TimeoutException"/>.
        /// </summary>
        public static async Task AwaitWithTimeout(this Task task, TimeSpan timeout, CancellationTokenSource cts = null)
        {
            if (await Task.WhenAny(task, Task.Delay(timeout)).ConfigureAwait(false) != task)
            {
                cts?.Cancel();
                task.IgnoreResult();
                throw new TimeoutException($"Task did not complete within {timeout}");
            }
            await task.ConfigureAwait(false);
        }

        /// <summary>As <see cref="AwaitWithTimeout(Task, TimeSpan, CancellationTokenSource)"/>, returning the result.</summary>
        public static async Task<T> AwaitWithTimeout<T>(this Task<T> task, TimeSpan timeout, CancellationTokenSource cts = null)
        {
            await ((Task)task).AwaitWithTimeout(timeout, cts).ConfigureAwait(false);
            return task.Result;
        }
    }
}
