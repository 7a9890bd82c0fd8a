/*
 * Holds the current device filter: BSSID prefixes that mark a Wi-Fi access point as an audio
 * device, and a vendor list that AudioDevice objects are checked against. OnlyRaldalia,
 * OnlyEvrania and NoFilter each replace both lists together, so callers pick a mode first and then
 * call Check.
 */
using System;
using System.Linq;
using Teltetec.Core.Infrastructure.Logging;

namespace Teltetec.Core.Domain.DeltaModule.Model
{
    public class AudioDeviceFilter : IAudioDeviceFilter
    {
        public string[] BSSIDPrefixes { get; set; } = new[] { "2C:4D:79", "00:50:43", "C4:67:B5" };
        public string[] Vendors { get; set; }


        public void OnlyRaldalia()
        {
            Logger.Debug("AudioDeviceFilter: Filtering devices to only Raldalia");
            BSSIDPrefixes = new string[] { "2C:4D:79" };
            Vendors = new[] { "RALDALIA" };
        }

        public void OnlyEvrania()
        {
            Logger.Debug("AudioDeviceFilter: Filtering devices to only Evrania");
            BSSIDPrefixes = new string[] { "00:50:43", "C4:67:B5" };
            Vendors = new string[1];
        }

        public void NoFilter()
        {
            BSSIDPrefixes = new string[] { "2C:4D:79", "00:50:43", "C4:67:B5" };
            Vendors = null;
        }

        public bool Check(AudioDevice device)
        {
            // A null Vendors list, as left by NoFilter and by the initial state, lets every device
            // through.
            return Vendors == null || Vendors.Contains(device.Vendor);
        }

        public bool Check(string wifiBssId)
        {
            foreach (var prefix in BSSIDPrefixes)
            {
                // Each prefix is compared case-insensitively against the start of the BSSID, so
                // "2c:4d:79:aa:bb:cc" matches; a null BSSID matches nothing and the method returns
                // false.
                if (wifiBssId?.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) == true)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
