/*
 * Gathers firmware-check answers for every discovered audio device and raises UpdatesAvailable
 * once, when all checks have answered and at least one device has an update. Discovery messages
 * and already-known devices both go through OnAudioDeviceFound, which counts the device and runs
 * its check after a delay; the check's two events feed CheckResult, which counts answers. Pause
 * and Resume hold checks back in _pendingDevices, guarded by _resultLock. Initialise starts
 * everything: it attaches the check's events, subscribes to discovery messages and feeds in
 * devices already known.
 */
using Teltetec.Core.Domain.DeltaModule.Model.FirmwareUpdate;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Infrastructure.Logging;
using MvvmCross.Plugins.Messenger;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Teltetec.Core.Domain.DeltaModule.Model
{
    public class FirmwareUpdateService : IFirmwareUpdateService
    {
        private readonly IMvxMessenger _messenger;
        private readonly IFirmwareUpdateCheck _firmwareUpdateCheck;
        private readonly IAudioDeviceManager _deviceManager;
        /// <summary>
        /// Only responses that offer an update are collected here; up-to-date devices are counted
        /// in _checkResults but add nothing to this list.
        /// </summary>
        private List<FirmwareCheckResponse> _results = new List<FirmwareCheckResponse>();
        private readonly object _resultLock = new object();
        private readonly List<AudioDevice> _pendingDevices = new List<AudioDevice>();
        /// <summary>
        /// _foundDevices and _checkResults must end up equal for the event to fire: one answer for
        /// each found device.
        /// </summary>
        private int _foundDevices = 0;
        private int _checkResults = 0;
        /// <summary>
        /// Keeps the event from firing more than once per service instance.
        /// </summary>
        private bool _completed = false;
        private MvxSubscriptionToken _messageToken;
        private bool _isActive = true;

        public event EventHandler<FirmwareUpdateEventArgs> UpdatesAvailable;

        public FirmwareUpdateService(IMvxMessenger messenger, IFirmwareUpdateCheck firmwareUpdateCheck, IAudioDeviceManager deviceManager)
        {
            _messenger = messenger;
            _firmwareUpdateCheck = firmwareUpdateCheck;
            _deviceManager = deviceManager;
        }

        public void Initialise()
        {
            _firmwareUpdateCheck.FirmwarePromptAvailable += FirmwarePromptAvailable;
            _firmwareUpdateCheck.FirmwareUpToDate += FirmwareUpToDate;

            _messageToken = _messenger.SubscribeOnMainThread<AudioDeviceFoundMessage>((message) =>
            {
                OnAudioDeviceFound(message.Device);
            });

            // Speakers found before Initialise are checked through the same path, so the counts still meet.
            foreach (var device in _deviceManager.GetDevicesExcept(string.Empty))
            {
                OnAudioDeviceFound(device);
            }
        }

        public void Pause()
        {
            // Checks already handed to CheckForUpdates keep running; only checks whose delay ends
            // while paused are queued.
            _isActive = false;
        }

        public void Resume()
        {
            List<AudioDevice> pending;
            lock (_resultLock)
            {
                _isActive = true;
                // The queue is copied and emptied inside the lock, and the checks then run outside
                // it, so the lock is not held while CheckForUpdates works.
                pending = new List<AudioDevice>(_pendingDevices);
                _pendingDevices.Clear();
            }
            foreach (var pendingDevice in pending)
            {
                _firmwareUpdateCheck.CheckForUpdates(pendingDevice);
            }
        }

        private Task OnAudioDeviceFound(AudioDevice device)
        {
            _foundDevices++;
            // Each check starts 10 seconds after discovery. If paused at that point, the check
            // waits and runs when the service resumes.
            return Task.Delay(10*1000).ContinueWith(t => DoCheck(device));
        }

        private void DoCheck(AudioDevice device)
        {
            bool run;
            lock (_resultLock)
            {
                run = _isActive;
                if (!run)
                {
                    _pendingDevices.Add(device);
                }
            }
            if (run)
            {
                _firmwareUpdateCheck.CheckForUpdates(device);
            }
        }

        private void FirmwarePromptAvailable(object sender, FirmwareCheckResponse response)
        {
            _results.Add(response);
            CheckResult();
        }

        private void FirmwareUpToDate(object sender, string deviceName)
        {
            CheckResult();
        }

        private void CheckResult()
        {
            _checkResults++;
         
            lock (_resultLock)
            {
                // Equality decides it. Example: two devices found, one prompt and one up-to-date
                // answer; the second answer makes 2 == 2 with one result, so the event fires and
                // every subscription is dropped. If every answer is up to date, _results stays
                // empty, nothing fires and the subscriptions stay in place.
                if (_checkResults == _foundDevices && _results.Count > 0 && !_completed)
                {
                    _completed = true;
                    UpdatesAvailable?.Invoke(this, new FirmwareUpdateEventArgs(_results));
                    _firmwareUpdateCheck.FirmwarePromptAvailable -= FirmwarePromptAvailable;
                    _firmwareUpdateCheck.FirmwareUpToDate -= FirmwareUpToDate;
                    _messenger.Unsubscribe<AudioDeviceFoundMessage>(_messageToken);
                }
            }
        }
    }
}
