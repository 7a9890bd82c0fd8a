using System;
using System.Linq;
using System.Text;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Infrastructure.Logging;
using MvvmCross.Plugins.Messenger;
using Sockets.Plugin.Abstractions;
using System.Threading.Tasks;
using Teltetec.Core.Domain.DeltaModule.Model.Messaging;

namespace Teltetec.Core.Domain.DeltaModule.Model
{
	public class AudioDeviceDiscovery : IAudioDeviceDiscovery
	{
		#region Constants

		/// <summary>
		/// The standard SSDP multicast group address (RALDALIA_DISCOVERY_ADDRESS overrides it).
		/// </summary>
		private static readonly string Address = System.Environment.GetEnvironmentVariable("RALDALIA_DISCOVERY_ADDRESS") ?? "239.255.255.250";

		// Strictly, this should be 1900, but as an Apprentice device assumes the same port
		// we're using 1800 to remain compatible with it in the event that it is still live.
		private const int Port = 1800;

		#endregion

		#region Constructor

		public AudioDeviceDiscovery(IAudioDeviceRepository deviceRepository, IMvxMessenger messenger, IUdpClientProvider udpClientProvider, IHeartbeatMonitor heartbeatMonitor, IAudioDeviceFilter deviceFilter)
		{
			_deviceRepository = deviceRepository;
			_messenger = messenger;
			_udpClientProvider = udpClientProvider;
			_heartbeatMonitor = heartbeatMonitor;
			_deviceFilter = deviceFilter;
		}

		#endregion

		#region IAudioDeviceDiscovery Members

		public void Search()
		{
			Task.Run(async () =>
			{
				if (!_initialised)
				{
					Logger.Debug("Initialising Multicast client for search");

					// The counter is a field shared with ReSearch; it is reset so each
					// initialisation gets five join attempts.
					_udpMulticastJoinRetryCount = 0;

					_udpClientProvider.Create();
					_udpClientProvider.Instance.TTL = 5;
					// Subscribed before joining, so no reply is missed. ReSearch unsubscribes
					// first so the handler is never attached twice.
					_udpClientProvider.Instance.MessageReceived += MessageReceived;

					while (_udpMulticastJoinRetryCount++ < 5)
					{
						try
						{
							await _udpClientProvider.Instance.JoinMulticastGroupAsync(Address, Port);
							break;
						}
						catch (Exception e)
						{
							Logger.Error(string.Format("Exception during attempt #{0} when joining multicast UDP group: {1}",
								_udpMulticastJoinRetryCount, e));

							await Task.Delay(1000); // Try again
						}
					}

					// The counter is post-incremented, so it only exceeds 5 once all five
					// attempts have failed.
					if (_udpMulticastJoinRetryCount > 5)
					{
						Logger.Error(string.Format("Retry limit exceeded when joining multicast UDP group - giving up"));
						return; // We really can't do anything here so return
					}

					_initialised = true;
				}

				// Unless AudioDeviceDiscovery starts timedout and re-joins multicast groups this should only be
				// done once so don't bother starting a timeout for it

				Logger.Debug($"Sending search message");
				// SSDP-style search. Replies arrive through MessageReceived rather than being
				// awaited here.
				await SendMessage("M-SEARCH * HTTP/1.1\r\nHOST: " + Address + ":" + Port + "\r\n\r\nPROTOCOL:Version 1.0\r\n");
				Logger.Debug($"Completed sending search message");
			});
		}

		/// <summary>
		/// Forces a new client and a fresh multicast join on the next search.
		/// </summary>
		public void ReSearch()
		{
			Logger.Debug("Audio device discovery ReSearch started");

			if (_udpClientProvider.Instance != null)
				_udpClientProvider.Instance.MessageReceived -= MessageReceived;

			_initialised = false;
			Search();
		}

		public async Task Disconnect()
		{
			Logger.Debug("Disconnecting Multicast Client");
			if (_udpClientProvider.Instance != null)
			{
				await _udpClientProvider.Instance.DisconnectAsync();
				_udpClientProvider.Instance.Dispose();
			}
			_initialised = false;
		}

		/// <summary>
		/// While paused, incoming announcements are dropped and heartbeat tracking is suspended.
		/// </summary>
		public void Pause()
		{
			Logger.Debug($"AudioDeviceDiscovery pausing");
			_heartbeatMonitor.Suspend();
			_isPaused = true;
		}

		public void Resume()
		{
			Logger.Debug($"AudioDeviceDiscovery resuming");
			_heartbeatMonitor.Resume();
			_isPaused = false;
		}

		#endregion

		/// <summary>
		/// Handles UDP multicast message sending, including support for retrying sending if we get an exception
		/// </summary>
		/// <param name="message">Message to send</param>
		/// <returns>Awaitable task</returns>
		private async Task SendMessage(string message, bool retry=false)
		{
			// Up to five attempts without delay; after the last failure the message is silently
			// dropped, since failures are only logged at debug level. The retry argument is not
			// read.
			byte[] data = Encoding.UTF8.GetBytes(message);

			_udpMulticastSendRetryCount = 0;
			while (_udpMulticastSendRetryCount++ < 5)
			{
				try
				{
					await _udpClientProvider.Instance.SendMulticastAsync(data);
					break;
				}
				catch (Exception e)
				{
					Logger.Debug($"Got socket exception during attempt #{_udpMulticastSendRetryCount} trying to send multicast message {e.Message}");
				}
			}
		}

		private void MessageReceived(object sender, UdpSocketMessageReceivedEventArgs args)
		{
			if (_isPaused)
				return; // Return if search is suspended

			// Decodes the whole datagram as UTF-8; Parse returns null for anything that is not a
			// valid announcement, and such messages are ignored.
			var msg = Encoding.UTF8.GetString(args.ByteData, 0, args.ByteData.Length);
			AudioDevice device = AudioDevice.Parse(msg);

			if (device != null)
			{
				if (!_deviceFilter.Check(device))
				{
					return; // This device doesn't match our filter
				}

				if (device.Nts == "ssdp-byebye")
				{
					Logger.Debug($"byebye signal from device {device.Name} [{device.Ip}]");
					_deviceRepository.RemoveDevice(device);
					_messenger.Publish(new AudioDeviceLostMessage(this, device));
				}
				else if (device.Nts == "ssdp-alive") // alive signal received
				{
					// All devices that send the alive signal are treated as valid, even if private mode is enabled
					// This is so the Set Mode screen can see devices set to private mode but not show them on any other screen
					if (_deviceRepository.SaveIfNewDevice(device))
					{
						Logger.Debug($"Found new device via discovery: {device.Name} [IP:{device.Ip}] [ZONE:{device.Zone}]");
						_messenger.Publish(new AudioDeviceFoundMessage(this, device));
					}
					_heartbeatMonitor.RecordHeartbeat(device.Id);
					_messenger.Publish(new AudioDeviceAliveMessage(this, device)); // Potential device add and update message to any listeners
				}
			}
		}

		#region Fields

		private readonly IAudioDeviceRepository _deviceRepository;
		private readonly IHeartbeatMonitor _heartbeatMonitor;
		private readonly IMvxMessenger _messenger;
		private readonly IUdpClientProvider _udpClientProvider;
		private readonly IAudioDeviceFilter _deviceFilter;

		private bool _initialised;

		// Retry handling    
		private int _udpMulticastJoinRetryCount;
		private int _udpMulticastSendRetryCount;

		private bool _isPaused;
		#endregion

	}
}
