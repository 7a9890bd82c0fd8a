/*
 * Queues discovered audio devices and registers each one with a remote API on a background loop,
 * retrying attempts that are incomplete or fail. OnMessageReceived handles device-found messages:
 * it enqueues the device under _queueLock, signals _resetEvent and starts the engine if none is
 * running. EngineLoop waits first, then drains the queue one device at a time through
 * RegisterDevice, and stops after 10 seconds without a signal. Retry puts a device back at the end
 * of the queue after a delay and restarts the engine, up to a per-device limit. No messages arrive
 * until Initialise subscribes; Pause and Resume only decide whether arriving devices are queued.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Teltetec.Core.Domain.DeltaModule.Api;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using MvvmCross.Plugins.Messenger;

namespace Teltetec.Core.Domain.DeltaModule.Model
{
    public class AudioDeviceRegister : IAudioDeviceRegister
    {
        private readonly IApi _api;
        private readonly IMvxMessenger _messenger;
        private readonly List<MvxSubscriptionToken> _messageTokens = new List<MvxSubscriptionToken>();
        /// <summary>
        /// Fetched on the first registration and reused for every later device; if the lookup
        /// returns null it stays null and is tried again for the next device.
        /// </summary>
        private IpLookupInfo _ipLookupInfo;
        private bool _listening;
        private bool _engineRunning;

        private readonly object _engineLock = new object();
        private readonly object _queueLock = new object();

        private Queue<AudioDevice> _deviceQueue = new Queue<AudioDevice>();
        /// <summary>
        /// Signalled on every enqueue; as an AutoResetEvent, several Set calls before one wait give
        /// a single wake-up, so each wake-up has to drain the whole queue.
        /// </summary>
        private AutoResetEvent _resetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Counts attempts per device for the register's whole lifetime; keys depend on AudioDevice
        /// equality.
        /// </summary>
        private Dictionary<AudioDevice, int> _deviceRetryCount = new Dictionary<AudioDevice, int>();

        /// <summary>
        /// The count is raised before the check, so a device is re-queued at most three times:
        /// counts 1, 2 and 3 re-queue, count 4 stops.
        /// </summary>
        private const int RetryLimit = 4;

        private static readonly TimeSpan InitialDelay = TimeSpan.FromSeconds(10);
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);
        private static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(2.5);

        public AudioDeviceRegister(IApi api, IMvxMessenger messenger)
        {
            _api = api;
            _messenger = messenger;
        }

        public void Initialise()
        {
            _listening = true;

            _messageTokens.Add(_messenger.Subscribe<AudioDeviceFoundMessage>(OnMessageReceived));
        }

        public void Pause()
        {
            _listening = false;
        }

        public void Resume()
        {
            _listening = true;
        }

        private void OnMessageReceived(AudioDeviceMessageBase message)
        {
            // A device answering on the setup address is still in setup mode and is skipped; the
            // address comes from an environment variable, with a built-in default when it is
            // unset.
            if (message.Device.Ip == (System.Environment.GetEnvironmentVariable("RALDALIA_SETUP_ADDRESS") ?? "192.168.6.1"))
            {
                Logger.Debug("Ignoring device registration for speaker still in setup mode");
                return;
            }

            if (!_listening)
            {
                return;
            }

            lock (_queueLock)
            {
                // Contains keeps a waiting device from being queued twice; a device already
                // dequeued and being registered can still be added again.
                if (!_deviceQueue.Contains(message.Device))
                {
                    Logger.Debug($"Adding {message.Device.Name} to registration queue");

                    _deviceQueue.Enqueue(message.Device);
                    _resetEvent.Set();
                }
            }

            StartEngine();
        }

        private void StartEngine()
        {
            lock (_engineLock)
            {
                if (_engineRunning)
                {
                    return;
                }
                _engineRunning = true;
            }

            Task.Run(EngineLoop);
        }

        private async Task EngineLoop()
        {
            // Devices get time to report their details before the first attempt; enqueues during
            // this delay are seen by the first wait because the event stays signalled.
            await Task.Delay(InitialDelay);

            while (true)
            {
                // After 10 seconds with no Set, _engineRunning is cleared so that the next enqueue
                // starts a fresh loop.
                if (!_resetEvent.WaitOne(Timeout))
                {
                    Logger.Debug($"No registrations requested in {Timeout.TotalSeconds} seconds, stopping engine");

                    _engineRunning = false;

                    return;
                }

                AudioDevice device = null;

                // Dequeue on an empty Queue throws InvalidOperationException, which is the normal
                // way out of this inner loop and back to waiting on the event.
                do
                {
                    try
                    {
                        lock (_queueLock)
                        {
                            device = _deviceQueue.Dequeue();
                        }

                        Logger.Debug($"Next device in queue '{device.Name}'");

                        // Awaited, so devices are registered one after another; a Retry inside
                        // this call waits its 2.5 second delay before the next device is taken.
                        await RegisterDevice(device);
                    }
                    catch (InvalidOperationException)
                    {
                        break;
                    }
                } while (device != null);

                device = null;
            }
        }

        private async Task RegisterDevice(AudioDevice device)
        {
            if (_ipLookupInfo == null)
            {
                _ipLookupInfo = await _api.MakeRequest<IpMapApiRequest, IpLookupInfo>();

                Logger.Debug($"Territory lookup: {_ipLookupInfo?.Country}");
            }

            if (_ipLookupInfo != null)
            {
                bool doRequest = true;

                // Devices from one vendor are accepted without a colour setting, but all others
                // need it. An Rssi of -1 or a null version or module name means details are still
                // missing, and the device is re-queued.
                if (device.Vendor == "RALDALIA")
                {
                    doRequest = device.Rssi != -1 && device.SoftwareVersion != null && device.ModuleName != null;
                }
                else
                {
                    doRequest = device.Rssi != -1 && device.SoftwareVersion != null && device.ModuleName != null && device.ColourSetting != null;
                }

                if (!doRequest)
                {
                    Logger.Debug("Device registration could not proceed with current info, requeuing device");

                    await Retry(device);

                    return;
                }

                Logger.Debug($"Registering {device.Id} {device.Name}");

                try
                {
                    // The error callback starts HandleError without awaiting it here;
                    // AndLogExceptions logs whatever it throws.
                    await _api.MakeRequest<RegisterDeviceApiRequest, string, ApiErrorInfo>(
                        req =>
                        {
                            req.Device = device;
                            req.IpLookupInfo = _ipLookupInfo;
                        },
                        err => HandleError(err, device).AndLogExceptions());
                }
                catch (AuthenticationFailureException)
                {
                    Logger.Warning("Device registration request unauthorised, better luck next time...");
                }
            }
            else
            {
                Logger.Warning("Device registration failed - couldn't get ip lookup info, better luck next time...");
            }
        }

        private async Task HandleError(ApiErrorInfo error, AudioDevice device)
        {
            // Unexpected content, exceptions, empty replies and failed requests other than HTTP
            // 400 are retried; a 400 or any other error kind ends the attempt for this device.
            switch (error.Error)
            {
                case ApiError.ContentTypeUnexpected:
                case ApiError.Exception:
                case ApiError.Empty:
                    Logger.Debug($"Device registration failed: {error.Error} - retrying");
                    break;
                case ApiError.RequestFailed:
                    if (error.StatusCode.HasValue)
                    {
                        if ((int)error.StatusCode.Value == 400)
                        {
                            // bad request, probably rejected by API - don't retry
                            return;
                        }
                    }

                    Logger.Debug($"Device registration failed: {error.Error} ({error.StatusCode}) - retrying");
                    break;
                default:
                    return;
            }

            await Retry(device);
        }

        private async Task Retry(AudioDevice device)
        {
            _deviceRetryCount[device] = _deviceRetryCount.ContainsKey(device)
                ? _deviceRetryCount[device] + 1
                : 1;

            if (_deviceRetryCount[device] >= RetryLimit)
            {
                Logger.Warning($"Could not register device {device.Name} after retrying {RetryLimit} times");

                return;
            }

            // The delay comes before re-queuing, so the device rejoins at the back of the queue.
            await Task.Delay(RetryDelay);

            lock (_queueLock)
            {
                _deviceQueue.Enqueue(device);
                _resetEvent.Set();
            }

            // Restarts the loop in case it stopped while this retry was waiting.
            StartEngine();
        }
    }
}
