/*
 * Parses a device's now-playing JSON into a title, subtitle, id, provider and preset flag. It then
 * reads a nested play object that may describe a song or an internet radio station. IsEmpty and
 * AsTrack let callers treat any result as a single Track, whichever form arrived.
 */
using System;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public class PlayDataMessage : AudioDeviceMessageBase
    {
        public PlayDataMessage(object sender, AudioDevice device, string data) : base(sender, device)
        {
            Parse(data);
        }

        public string Title { get; set; }

        public string SubTitle { get; set; }

        public string Id { get; set; }

        public string Provider { get; set; }

        public bool IsRadioStation { get; set; }

        public bool IsPlayPresetAvailable { get; set; }

        public JObject RawPlayObject { get; set; }

        public Track Track { get; private set; }

        public RadioStationGroup RadioStation { get; private set; }

        /// <summary>
        /// True when nothing is known about playback. For example, it is true when there is no
        /// track or station and Provider is "channel" with an empty Id.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return Track == null && RadioStation == null &&
                       (Provider == null || (Provider == "channel" && String.IsNullOrEmpty(Id)));
            }
        }

        /// <summary>
        /// Prefers the parsed song. Otherwise it builds a Track from the station, using the station
        /// name as both artist and title. As a last resort it uses the flat fields, with Title as
        /// the artist and SubTitle as the track name.
        /// </summary>
        public Track AsTrack()
        {
            if (Track != null)
                return Track;
            if (RadioStation != null)
            {
                return new Track
                {
                    ArtistName = RadioStation.Name,
                    Name = RadioStation.Name,
                    Id = Id,
                    ImageUrl = RadioStation.ImageUrl,
                    Service = RadioStation.Service,
                    Controls = RadioStation.Controls
                };
            }

            var track = new Track
            {
                ArtistName = this.Title,
                Name = this.SubTitle,
                Id = Id,
                Service = Provider,
            };

            return track;
        }

        private void Parse(string data)
        {
            // Invalid JSON throws out of the constructor here; only the nested play object is
            // guarded by a catch.
            var items = JToken.Parse(data);
            Title = items.Value<string>("play_title");
            SubTitle = items.Value<string>("play_subtitle");
            Id = items.Value<string>("play_identity");
            Provider = items.Value<string>("play_type");
            IsPlayPresetAvailable = items.Value<bool>("play_preset_available");
            TryParseObject(items, "play_object");
        }

        private void TryParseObject(JToken items, string playObjKey)
        {
            try
            {
                // The play object is itself a JSON string inside the outer JSON, so it is parsed a
                // second time. A missing key leaves every play-object property unset.
                var typeStr = items.Value<string>(playObjKey);
                if (typeStr == null)
                    return;
                else
                    RawPlayObject = JObject.Parse(typeStr);
                var type = RawPlayObject.Value<string>("type");
                IsRadioStation = "internetradio" == type;

                // Types other than "song" and "internetradio" keep RawPlayObject but leave Track
                // and RadioStation null.
                switch (type)
                {
                    case "song":
                        Track = JsonConvert.DeserializeObject<Track>(RawPlayObject.ToString(Formatting.None));
                        break;
                    case "internetradio":
                        RadioStation = JsonConvert.DeserializeObject<RadioStationGroup>(RawPlayObject.ToString(Formatting.None));
                        break;
                }

            }
            catch (Exception e)
            {
                Logger.Error("Exception when parsing play_object: " + e);
            }
        }
    }
}
