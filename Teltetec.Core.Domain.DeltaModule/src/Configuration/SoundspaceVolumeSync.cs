/*
 * Keeps one group volume in step with the volumes of a set of audio devices. The group volume
 * starts at the loudest device's volume. UpdateVolume shifts every device by the same difference
 * and reports each one through the device callback. VolumeMessage broadcasts from the messenger
 * update the matching device and can only raise the group volume. The group callback fires only
 * when the stored value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using MvvmCross.Plugins.Messenger;


namespace Teltetec.Core.Domain.DeltaModule.Model.Configuration
{
    public class SoundspaceVolumeSync
    {
        int _volume;

        readonly IEnumerable<AudioDevice> _devices;
        /// <summary>
        /// Stored so the weak subscription stays alive for as long as this object does; the weak
        /// reference means the messenger does not keep this object alive.
        /// </summary>
        readonly MvxSubscriptionToken _volumeSubscriptionToken;
        readonly Action<AudioDevice> _deviceVolumeUpdate;
        readonly Action<int> _soundspaceVolumeUpdate;
        public SoundspaceVolumeSync(IMvxMessenger messenger, IEnumerable<AudioDevice> devices, Action<AudioDevice> deviceVolumeUpdateAction, Action<int> soundspaceVolumeUpdateAction)
        {
            _devices = devices;
            _deviceVolumeUpdate = deviceVolumeUpdateAction;
            _soundspaceVolumeUpdate = soundspaceVolumeUpdateAction;
            _volumeSubscriptionToken = messenger.Subscribe<VolumeMessage>(OnNewVolumeReceived, MvxReference.Weak);
            // The callbacks are assigned above because the Volume setter calls the group callback.
            // Example: devices at 10, 25 and 18 give an initial group volume of 25. When every
            // device is at 0 the value stays 0 and no callback fires.
            if (_devices.Count() > 0)
            {
                Volume = _devices.OrderByDescending(x => x.Volume).First().Volume;
            }
        }

        /// <summary>
        /// Represent the maximum current volume of all devices. This value computed based on device volumes.
        /// </summary>
        public int Volume
        {
            get { return _volume; }
            private set
            {
                if (value != _volume)
                {
                    _volume = value;
                    _soundspaceVolumeUpdate(_volume);
                }
            }
        }

        /// <summary>
        /// Updates the volume of the devices based on the new volume.
        /// </summary>
        /// <param name="newVol">New volume.</param>
        public void UpdateVolume(int newVol)
        {
            // Example: the group is at 25 and newVol is 30, so the difference is 5 and devices at
            // 10, 25 and 18 become 15, 30 and 23. Dropping to 5 instead gives a difference of -20,
            // and the devices become 0, 5 and 0, because results are floored at 0 only. The gaps
            // between devices are therefore lost once any of them hits the floor.
            int volDiff = newVol - Volume;
            if (volDiff != 0)
            {
                this.Volume = newVol;
                foreach (var dev in _devices)
                {
                    dev.Volume = Math.Max(0, dev.Volume + volDiff);
                    _deviceVolumeUpdate(dev);
                }
            }
        }

        /// <summary>
        /// Messages for devices outside the set are ignored. Example: with the group at 25, a
        /// device reporting 12 is updated but the group stays 25; a device reporting 31 lifts the
        /// group to 31.
        /// </summary>
        private void OnNewVolumeReceived(VolumeMessage volMsg)
        {
            var dev = _devices.FirstOrDefault(d => d.Id == volMsg.Device.Id);
            if (dev != null)
            {
                dev.Volume = volMsg.Volume;
                if (volMsg.Volume > this.Volume)
                {
                    Volume = volMsg.Volume;
                }
            }
        }
    }
}
