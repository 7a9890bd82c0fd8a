using System;
using System.Threading.Tasks;

using Raldalia.Core.Domain.Player.Model;
using Teltetec.Core.Domain.DeltaModule.Model;

using Teltetec.Core.Infrastructure.Logging;

using MvvmCross.Platform;
using MvvmCross.Platform.Core;

namespace Raldalia.Application.Services
{
	public class SuspendResumeService : ISuspendResumeService
	{
		private Task _suspendTask;

		/// <summary>
		/// The app went to the background: the player stops its progress updates, firmware checks
		/// pause and device discovery pauses and disconnects (kept as the suspend task).
		/// </summary>
		public void OnSuspend()
		{
			SafeExecute(() => Mvx.Resolve<IRaldaliaPlayer>().Suspend(), "Suspending player");
			SafeExecute(() => Mvx.Resolve<IFirmwareUpdateService>().Pause(), "Pausing firmware update checks");
			_suspendTask = SafeExecuteAsync(() =>
			{
				var discovery = Mvx.Resolve<IAudioDeviceDiscovery>();
				discovery.Pause();
				return discovery.Disconnect();
			}, "Disconnecting device discovery");
		}

		/// <summary>
		/// The app came back: once the suspend task has finished, discovery resumes and searches
		/// again on a fresh client; firmware checks resume and the player asks for the play state.
		/// </summary>
		public void OnResume()
		{
			var suspendTask = _suspendTask ?? Task.CompletedTask;
			SafeExecuteAsync(async () =>
			{
				await suspendTask;
				var discovery = Mvx.Resolve<IAudioDeviceDiscovery>();
				discovery.Resume();
				discovery.ReSearch();
			}, "Reconnecting device discovery");
			SafeExecute(() => Mvx.Resolve<IFirmwareUpdateService>().Resume(), "Resuming firmware update checks");
			SafeExecute(() => Mvx.Resolve<IRaldaliaPlayer>().Resume(), "Resuming player");
		}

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
