/*
 * Turns a JSON array of room entries from an audio device into RoomSetting objects. Each entry
 * supplies an ID, a name and a description. Parse failures are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using Teltetec.Core.Domain.DeltaModule.Model.Settings;
using Teltetec.Core.Infrastructure.Logging;
using Newtonsoft.Json.Linq;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public class AllRoomsMessage : AudioDeviceMessageBase
    {
        public AllRoomsMessage(object sender, AudioDevice device, string rawData) : base(sender, device)
        {
            Parse(rawData);
        }

        public RoomSetting[] Settings { get; private set; }

        private void Parse(string rawData)
        {
            var settings = new List<RoomSetting>();
            try {
                var data = JArray.Parse(rawData);
                foreach(var item in data) {
                    settings.Add(new RoomSetting
                    {
                        ID = item.Value<string>("voicingId"),
                        Name = item.Value<string>("name"),
                        Description = item.Value<string>("description")
                    });
                }
            } catch(Exception ex) {
                Logger.Error($"Exception when parsing available rooms\nData: {rawData}\nException: {ex}");
            }
            // This runs after the try block even when parsing fails, so Settings is never null. It
            // holds the entries read before the error, or is empty when nothing was read.
            Settings = settings.ToArray();
        }
    }
}
