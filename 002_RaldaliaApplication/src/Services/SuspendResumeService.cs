using System;
using System.Threading.Tasks;

using Raldalia.Core.Domain.Player.Model;

using Teltetec.Core.Infrastructure.Logging;

using MvvmCross.Platform;
using MvvmCross.Platform.Core;

namespace Raldalia.Application.Services
{
	public class SuspendResumeService : ISuspendResumeService
	{
		private Task _suspendTask;

		/// <summary>
		/// Logs, then runs the action on the thread pool; the returned task never faults because
		/// any exception is caught and only logged.
		/// </summary>
		Task SafeExecuteAsync(Func<Task> action, string logMessage)
		{
			Logger.Debug (logMessage);

			return Task.Run (async () => {
				try
				{
					await action();
				}
				catch(Exception ex)
				{
					Logger.Debug(string.Format("Failed to execute Suspend/Resume async action: {0} {1}", logMessage, ex));
				}
			});
		}

		/// <summary>
		/// Synchronous counterpart: runs on the caller's thread and swallows and logs any
		/// exception.
		/// </summary>
		void SafeExecute(Action action, string logMessage)
		{
			Logger.Debug (logMessage);

			try
			{
				action();
			}
			catch(Exception ex)
			{
				Logger.Debug(string.Format("Failed to execute Suspend/Resume action: {0} {1}", logMessage, ex));
			}
		}
	}
}
