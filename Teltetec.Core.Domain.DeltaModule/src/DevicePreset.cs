/*
 * A preset slot read from JSON, whose channel_* keys map by attribute onto the preset id, station
 * id and name, and channel type.
 */
using Newtonsoft.Json;

namespace Teltetec.Core.Domain.DeltaModule.Model
{
    public class DevicePreset
    {
        [JsonProperty("channel_id")]
        public int PresetId { get; set; }

        [JsonProperty("channel_identity")]
        public string StationId { get; set; }

        [JsonProperty("channel_name")]
        public string StationName { get; set; }

        [JsonProperty("channel_type")]
        public string ChannelType { get; set; }
    }
}
