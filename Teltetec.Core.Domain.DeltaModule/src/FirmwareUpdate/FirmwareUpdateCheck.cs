/*
 * Asks the server whether newer firmware exists for an audio device and reports the answer through
 * three events. Every public overload calls one private check with retry on. If the device has no
 * software version yet, that check asks the device for it and subscribes to
 * SoftwareVersionMessage. The handler then unsubscribes and runs the check once more with retry
 * off. Otherwise the check finds the region by IP and queries for firmware. It then uses the saved
 * last check and the server time to choose between a prompt and an up-to-date notice.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Plugins.Messenger;
using Teltetec.Core.Domain.DeltaModule.Api;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Environment;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Utilities.Time;

namespace Teltetec.Core.Domain.DeltaModule.Model.FirmwareUpdate
{
	public class FirmwareUpdateCheck : IFirmwareUpdateCheck
	{
		/// <summary>
		/// Used when a caller gives no interval; a prompt for a version different from the saved
		/// one waits at least this many hours after the saved check time.
		/// </summary>
		const int DefaultNumHoursBetweenChecks = 24;

		readonly IApi _api;
		readonly IServerTimeRepository _serverTimeRepo;
		readonly IFirmwareUpdateCheckRepository _firmwareUpdateCheckRepo;
		readonly IAudioDeviceManager _deviceManager;
		readonly IMvxMessenger _messenger;
		readonly IDeviceInformation _deviceInformation;

		/// <summary>
		/// Holds the pending SoftwareVersionMessage subscription so OnSoftwareVersionUpdated can
		/// drop it after the reply arrives.
		/// </summary>
		MvxSubscriptionToken _messageToken;

		public FirmwareUpdateCheck(IApi api, IServerTimeRepository serverTimeRepo, IFirmwareUpdateCheckRepository firmwareCheckRepo,
								   IAudioDeviceManager deviceManager, IMvxMessenger messenger, IDeviceInformation deviceInformation)
		{
			_api = api;
			_serverTimeRepo = serverTimeRepo;
			_firmwareUpdateCheckRepo = firmwareCheckRepo;
			_deviceManager = deviceManager;
			_messenger = messenger;
			_deviceInformation = deviceInformation;
		}

		public event EventHandler<FirmwareCheckResponse> FirmwarePromptAvailable;
		public event EventHandler<FirmwareCheckResponse> FirmwareUpdateAvailable;
		public event EventHandler<string> FirmwareUpToDate;

		public async Task CheckForUpdates(AudioDevice device, int numHoursBetweenChecks, bool onlyPromptOnce)
		{
			await CheckForUpdates(device, true, numHoursBetweenChecks, onlyPromptOnce);
		}

		public async Task CheckForUpdates(AudioDevice device, int numHoursBetweenChecks)
		{
			await CheckForUpdates(device, true, numHoursBetweenChecks, true);
		}

		public async Task CheckForUpdates(AudioDevice device)
		{
			await CheckForUpdates(device, true, DefaultNumHoursBetweenChecks, true);
		}

		async Task CheckForUpdates(AudioDevice device, bool retry, int numHoursBetweenChecks, bool onlyPromptOnce)
		{
			var serverTime = await _serverTimeRepo.Load();
			var lastCheck = await _firmwareUpdateCheckRepo.Load(device);

			if (device.SoftwareVersion == null && retry)
			{
				_deviceManager.SendCommand(new GetSoftwareVersionCommand(), device);
				_messageToken = _messenger.SubscribeOnMainThread((SoftwareVersionMessage message) => { OnSoftwareVersionUpdated(message.Device, numHoursBetweenChecks, onlyPromptOnce); });
			}
			else
			{
				// get the country from an IP lookup
				var ipInfo = await _api.MakeRequest<IpMapApiRequest, IpLookupInfo>();

				// Null when the lookup returns nothing, in which case the firmware request goes
				// out with a null region.
				var region = ipInfo?.Country;

				if (!string.IsNullOrWhiteSpace(device.SoftwareVersion) && !string.IsNullOrWhiteSpace(device?.ModuleName?.DisplayName))
				{
					try
					{
						var checkResult = await _api.MakeRequest<FirmwareVersionCheckApiRequest, FirmwareCheckResponse>((req) =>
						{
							req.Device = device;
							req.FwVersion = device?.SoftwareVersion;
							req.Region = region;
							req.Language = _deviceInformation.Language;
						});

						if (checkResult != null)
						{
							// Raised for every non-null result, even when the prompt below is then
							// suppressed.
							FirmwareUpdateAvailable?.Invoke(this, checkResult);
						}

						// Only notify if user hasn't seen this version and time 
						// has passed with no action
						if (checkResult != null && (lastCheck == null || !onlyPromptOnce
							|| (checkResult.Version != lastCheck.Version
							&& serverTime.UtcNow > lastCheck.CheckTime.Add(TimeSpan.FromHours(numHoursBetweenChecks)))))
						{
							// Example: with 24 hours and onlyPromptOnce true, a saved check 10
							// hours old suppresses a different version for 14 more hours, and a
							// result matching the saved version is not prompted.
							checkResult.DeviceName = device.DisplayName;
							await _firmwareUpdateCheckRepo.Save(checkResult);
							FirmwarePromptAvailable?.Invoke(this, checkResult);
						}
						else
						{
							FirmwareUpToDate?.Invoke(this, device.Name);
						}
					}
					catch (Exception)
					{
						// A failed request is only logged, so no event fires for this check.
						Logger.Debug("Couldn't make firmware check");
					}
				}
				else
				{
					FirmwareUpToDate?.Invoke(this, device.Name);
				}
			}
		}

		void OnSoftwareVersionUpdated(AudioDevice device, int numHoursBetweenChecks, bool onlyPromptOnce)
		{
			// unsubscribe here
			_messenger.Unsubscribe<SoftwareVersionMessage>(_messageToken);
			// With retry false, a version that is still missing falls through to a
			// FirmwareUpToDate notice instead of sending another request.
			CheckForUpdates(device, false, numHoursBetweenChecks, onlyPromptOnce);
		}
	}
}
