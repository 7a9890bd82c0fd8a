/*
 * Tracks when each device last sent a heartbeat, on a stopwatch started by the first heartbeat.
 * Every 3 seconds it publishes a lost message for each device silent for more than 30 seconds and
 * removes that device from the register. Suspend stops the checks; Resume first restamps every
 * device with the current time, so the suspended period is not counted.
 */
using System;
using System.Diagnostics;
using System.Reactive.Linq;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Infrastructure.Logging;
using MvvmCross.Plugins.Messenger;

namespace Teltetec.Core.Domain.DeltaModule.Model
{
    public class HeartbeatMonitor : IHeartbeatMonitor
    {
        private const int NumberSecondsBetweenChecks = 3;

        private const int NumberSecondsBeforeHeartbeatConsideredLost = 30;
        
        private Stopwatch _watch;
        private readonly IDeviceHeartbeatRegister _deviceHeartbeatRegister;
        private readonly IMvxMessenger _messenger;
        private IDisposable _timer;
        private bool _manualTimer;
        private bool _isSuspended;
        private object _lock = new object();
        private bool _isFirstHeartbeat = true;

        public HeartbeatMonitor(IDeviceHeartbeatRegister heartbeatRegister, IMvxMessenger messenger)
        {
            _deviceHeartbeatRegister = heartbeatRegister;
            _messenger = messenger;
        }

        private double SessionTimeInSeconds
        {
            get { return _watch.Elapsed.TotalSeconds; }
        }

        /// <summary>
        /// Must be called before the first heartbeat to keep Initialise from creating the timer;
        /// each call of the returned action runs one check.
        /// </summary>
        public Action EnableManualTimerFire()
        {
            _manualTimer = true;
            return OnCheckTime;
        }

        public void RecordHeartbeat(string deviceId)
        {
            lock (_lock)
            {
                Initialise();

                _deviceHeartbeatRegister.RecordHeartbeat(deviceId, SessionTimeInSeconds);
            }
        }

        public void Suspend()
        {
            Logger.Debug($"Suspending heartbeat monitoring");

            _isSuspended = true;
        }

        public void Resume()
        {
            Reset();

            Logger.Debug($"Resuming heartbeat monitoring");

            _isSuspended = false;
        }

        private void Reset()
        {
            Logger.Debug($"Clearing all existing heartbeat data");

            if (!_isFirstHeartbeat)
            {
                // Skipped before the first heartbeat because the stopwatch does not exist yet.
                _deviceHeartbeatRegister.ResetHeartbeats(SessionTimeInSeconds);
            }
        }

        private void Initialise()
        {
            if (_isFirstHeartbeat)
            {
                _watch = Stopwatch.StartNew();

                TimeSpan interval = TimeSpan.FromSeconds(NumberSecondsBetweenChecks);

                _isFirstHeartbeat = false;

                if (!_manualTimer)
                {
                    // Observable.Timer fires first after 3 seconds and then every 3 seconds.
                    _timer = Observable.Timer(interval, interval).Subscribe(t => OnCheckTime());
                }
            }
        }

        private void OnCheckTime()
        {
            if (_isSuspended)
            {
                return;
            }

            var lostDevices = _deviceHeartbeatRegister.GetLostDevices(IsDeviceLost);

            foreach (var device in lostDevices)
            {
                Logger.Debug($"Heartbeat for {device.Ip} was lost, last heartbeat: {device.LastHeartbeat}, Diff: {SessionTimeInSeconds - device.LastHeartbeat}");

                _messenger.Publish(new AudioDeviceLostMessage(this, device));
            }
        }

        private bool IsDeviceLost(AudioDevice audioDevice)
        {
            // Example: a last heartbeat at 100 s checked at 131 s gives 31 > 30, so the device is
            // lost; checked at exactly 130 s it is not.
            return SessionTimeInSeconds - audioDevice.LastHeartbeat > NumberSecondsBeforeHeartbeatConsideredLost;
        }
    }
}
