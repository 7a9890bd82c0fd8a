/*
 * Describes a wireless network by name, with its security, static addressing and signal details.
 * Equality compares only the name. ParseCapabilities derives the security kind from a capability
 * string by substring checks.
 */
using System;

namespace Teltetec.Core.Domain.DeltaModule.Model.Configuration
{
    public class WifiPoint : IEquatable<WifiPoint>
    {
        public bool DhcpMode { get; set; } = true;

        public WifiPoint(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string Password { get; set; }

        public WifiSecurity Security { get; set; }
        public int WepKeyIndex { get; set; }
        public int WepPasswordLength { get; set; }
        public WifiWepPasswordType WepPasswordType { get; set; }
        public string IpAddress { get; set; }
        public string Mask { get; set; }
        public string Gateway { get; set; }
        public string DnsPrimary { get; set; }
        public string DnsSecondary { get; set; }
        public int SignalStrength { get; set; }
        public bool IsDeviceAccessPoint { get; set; }

        /// <summary>
        /// Only Name is compared, so two entries with the same name but different security or
        /// signal strength are equal.
        /// </summary>
        public bool Equals(WifiPoint other)
        {
            return Name == other.Name;
        }

        /// <summary>
        /// The combined check has to come first, because a string with both markers would otherwise
        /// stop at the WPA2 branch. Example: "[WPA-PSK-CCMP][WPA2-PSK-CCMP]" gives WPAorWPA2, while
        /// "[WPA2-PSK-CCMP]" gives WPA2. The text "WPA2-" does not contain "WPA-", so the two
        /// markers do not overlap. A null string or one with no match gives None.
        /// </summary>
        public void ParseCapabilities(string capabilities)
        {
            if (capabilities?.Contains("WPA-") == true && capabilities?.Contains("WPA2-") == true)
            {
                Security = WifiSecurity.WPAorWPA2;
            }
            else if(capabilities?.Contains("WPA2-") == true)
            {
                Security = WifiSecurity.WPA2;
            }
            else if(capabilities?.Contains("WPA-") == true)
            {
                Security = WifiSecurity.WPA;
            }
            else if(capabilities?.Contains("WEP") == true)
            {
                Security = WifiSecurity.WEP;
            }
            else
            {
                Security = WifiSecurity.None;
            }
        }
    }
}
