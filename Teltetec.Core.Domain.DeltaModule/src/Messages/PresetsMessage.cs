/*
 * Reads a device's preset list from JSON, deserializing each child element into a DevicePreset.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public class PresetsMessage : AudioDeviceMessageBase
    {
        public PresetsMessage(object sender, AudioDevice device, string devicePresets) : base(sender, device)
        {
            Parse(devicePresets);
        }

        public List<DevicePreset> Presets { get; private set; }

        private void Parse(string devicePresets)
        {
            Presets = new List<DevicePreset>();
            var items = JToken.Parse(devicePresets);
            // Each child token is turned back into text and deserialized on its own. Malformed
            // JSON throws out of the constructor, so no message is built.
            foreach(JToken item in items.Values<JToken>())
            {
                Presets.Add(JsonConvert.DeserializeObject<DevicePreset>(item.ToString()));
            }
        }
    }
}
