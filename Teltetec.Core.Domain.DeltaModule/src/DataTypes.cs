/*
 * Plain JSON data classes for an IP geolocation result: Newtonsoft maps the lowercase JSON keys
 * onto these properties, with coordinates, accuracy and time zone nested in a Location object
 * under "location".
 */
using Newtonsoft.Json;

namespace Teltetec.Core.Domain.DeltaModule.Model
{
    public class Location
    {
        [JsonProperty("latitude")]
        public float Latitude { get; set; }

        [JsonProperty("longitude")]
        public float Longitude { get; set; }

        /// <summary>
        /// Newtonsoft leaves properties at their defaults when a key is missing, so absent
        /// coordinates and accuracy read as 0 rather than null.
        /// </summary>
        [JsonProperty("accuracy")]
        public int Accuracy { get; set; }

        [JsonProperty("timezone")]
        public string TimeZone { get; set; }
    }

    public class IpLookupInfo
    {
        [JsonProperty("ip")]
        public string IpAddress { get; set; }

        [JsonProperty("continent")]
        public string Continent { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        [JsonProperty("area")]
        public string Area { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("location")]
        public Location Location { get; set; }
    }
}
