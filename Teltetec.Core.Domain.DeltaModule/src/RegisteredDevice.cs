/*
 * A JSON-mapped record of a registered device, with a computed DeviceImage that turns the device
 * type string into an image enum value for display.
 */
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Infrastructure.Logging;
using Newtonsoft.Json;
using System;

namespace Teltetec.Core.Domain.DeltaModule.Model
{
    public class RegisteredDevice
    {
        [JsonProperty("friendlyname")]
        public string DisplayName { get; set; }

        [JsonProperty("serial")]
        public string SerialNumber { get; set; }

        [JsonProperty("devicetype")]
        public string DeviceType { get; set; }

        [JsonProperty("deviceid")]
        public string DeviceId { get; set; }

        /// <summary>
        /// JsonIgnore keeps this derived value out of serialization; it is recomputed on every
        /// read.
        /// </summary>
        [JsonIgnore]
        public AudioDeviceImage DeviceImage
        {
            get
            {
                // A null or empty type maps straight to Unknown, so ToLower is never called on
                // null.
                if (string.IsNullOrEmpty(DeviceType))
                {
                    return AudioDeviceImage.Unknown;
                }

                // Lowercasing makes matching case-insensitive: "Evrania_ZippMini2" gives
                // EvraniaZippMini through the prefix test, while the "music N" types need an exact
                // match, so "Music 5" maps to RaldaliaMusic5 but "music 5 pro" falls to Unknown.
                var deviceType = DeviceType.ToLower();
                // "evrania_zippmini" has to be tested before "evrania_zipp", which is its prefix
                // and would otherwise match it too.
                if (deviceType.StartsWith("evrania_zippmini"))
                {
                    return AudioDeviceImage.EvraniaZippMini;
                }
                else if (deviceType.StartsWith("evrania_zipp"))
                {
                    return AudioDeviceImage.EvraniaZipp;
                }
                else if (deviceType == "music 1")
                {
                    return AudioDeviceImage.RaldaliaMusic1;
                }
                else if (deviceType == "music 3")
                {
                    return AudioDeviceImage.RaldaliaMusic3;
                }
                else if (deviceType == "music 5")
                {
                    return AudioDeviceImage.RaldaliaMusic5;
                }
                else if (deviceType == "music 7")
                {
                    return AudioDeviceImage.RaldaliaMusic7;
                }
                else
                {
                    return AudioDeviceImage.Unknown;
                }
            }
        }
    }
}
