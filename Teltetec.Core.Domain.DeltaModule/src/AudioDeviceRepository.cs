/*
 * Holds the in-memory list of known audio devices, with lookups, add-if-new and removal, and acts
 * as the heartbeat register that stamps devices and expires them. Every list access goes through
 * one lock, and queries return new arrays rather than the live list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teltetec.Core.Domain.DeltaModule.Model
{
    public class AudioDeviceRepository : IAudioDeviceRepository, IDeviceHeartbeatRegister
    {
        /// <summary>
        /// Static, so all instances of the repository share this one lock.
        /// </summary>
        private static readonly object ListLock = new object();

        private List<AudioDevice> _rawDeviceList = new List<AudioDevice>();

        public AudioDevice GetDeviceById(string id)
        {
            lock (ListLock)
            {
                return _rawDeviceList.FirstOrDefault(d => d.Id == id);
            }
        }

        public AudioDevice GetDeviceByIpAddress(string ipAddress)
        {
            lock (ListLock)
            {
                return _rawDeviceList.FirstOrDefault(d => d.Ip == ipAddress);
            }
        }

        public AudioDevice[] GetDevicesInZone(string zone)
        {
            lock (ListLock)
            {
                return _rawDeviceList.Where(d => d.Zone == zone).ToArray();
            }
        }

        public AudioDevice[] GetDevicesExcept(string deviceId)
        {
            lock (ListLock)
            {
                return _rawDeviceList.Where(d => d.Id != deviceId).ToArray();
            }
        }

        /// <summary>
        /// Uniqueness is by Id only: a second device with the same Id is rejected and false is
        /// returned, even if its other fields differ.
        /// </summary>
        public bool SaveIfNewDevice(AudioDevice device)
        {
            lock (ListLock)
            {
                if (_rawDeviceList.Any(d => d.Id == device.Id))
                {
                    return false;
                }

                _rawDeviceList.Add(device);

                return true;
            }
        }

        public void Clear()
        {
            lock (ListLock)
            {
                _rawDeviceList.Clear();
            }
        }

        public void RemoveDevice(AudioDevice device)
        {
            lock (ListLock)
            {
                _rawDeviceList.Remove(device);
            }
        }

        public void RecordHeartbeat(string deviceId, double heartbeatTime)
        {
            // Unknown Ids are ignored; a heartbeat never adds a device.
            var existingDevice = GetDeviceById(deviceId);

            if (existingDevice != null)
            {
                existingDevice.LastHeartbeat = heartbeatTime;
            }
        }

        public void ResetHeartbeats(double heartbeatTime)
        {
            lock (ListLock)
            {
                foreach (var device in _rawDeviceList)
                {
                    device.LastHeartbeat = heartbeatTime;
                }
            }
        }

        /// <summary>
        /// Removes and returns every device the predicate marks as lost in one locked step, so each
        /// lost device is reported once; RemoveDevice takes the same lock again, which Monitor
        /// allows on the same thread.
        /// </summary>
        public IEnumerable<AudioDevice> GetLostDevices(Func<AudioDevice, bool> isLost)
        {
            lock (ListLock)
            {
                // ToList takes a snapshot of the matches before removal, because the list cannot
                // change while Where is enumerating it.
                var lostDevices = _rawDeviceList.Where(isLost).ToList();

                foreach (var device in lostDevices)
                {
                    RemoveDevice(device);
                }

                return lostDevices;
            }
        }
    }
}
