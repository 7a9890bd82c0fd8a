// Replaces the maker's missing Teltetec.Core.Infrastructure.Analytics.AnalyticsEvent and AnalyticsEventListener.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Teltetec.Core.Infrastructure.Analytics.SchemaTypes;
using Teltetec.Core.Infrastructure.EventBus;

namespace Teltetec.Core.Infrastructure.Analytics
{
    /// <summary>
    /// One analytics record, filled in by a domain event and sent in batches by <see cref="IAnalyticsBatcher"/>.
    /// </summary>
    public class AnalyticsEvent
    {
        /// <summary>When it happened.</summary>
        [JsonProperty("timestamp")]
        public DateTimeOffset Timestamp { get; set; } = DateTimeOffset.UtcNow;

        /// <summary>Kind of record.</summary>
        [JsonProperty("event_type"), JsonConverter(typeof(StringEnumConverter))]
        public AnalyticsEventType? EventType { get; private set; }

        /// <summary>What the user did.</summary>
        [JsonProperty("action_type"), JsonConverter(typeof(StringEnumConverter))]
        public AnalyticsActionType? ActionType { get; private set; }

        /// <summary>What it was done to.</summary>
        [JsonProperty("target_type"), JsonConverter(typeof(StringEnumConverter))]
        public AnalyticsTargetType? TargetType { get; private set; }

        /// <summary>This phone's id (set by the batcher).</summary>
        [JsonProperty("device_id")]
        public string DeviceId { get; set; }

        /// <summary>The app's version (set by the batcher).</summary>
        [JsonProperty("app_version")]
        public string AppVersion { get; set; }

        /// <summary>Position in the content, in seconds.</summary>
        [JsonProperty("offset")]
        public int? Offset { get; set; }

        /// <summary>Speaker preset the content was started from.</summary>
        [JsonProperty("preset_number")]
        public int? PresetNumber { get; set; }

        /// <summary>A measured duration in milliseconds (e.g. launch time).</summary>
        [JsonProperty("timing_ms")]
        public long? Timing { get; set; }

        /// <summary>Song details, for song actions.</summary>
        [JsonProperty("song")]
        public JObject Song { get; private set; }

        /// <summary>Station details, for radio actions.</summary>
        [JsonProperty("radio")]
        public JObject Radio { get; private set; }

        /// <summary>Sets the kind of record.</summary>
        public void SetEventType(AnalyticsEventType eventType) => EventType = eventType;

        /// <summary>Sets what the user did.</summary>
        public void SetActionType(AnalyticsActionType actionType) => ActionType = actionType;

        /// <summary>Sets what it was done to.</summary>
        public void SetTargetType(AnalyticsTargetType targetType) => TargetType = targetType;

        /// <summary>Adds the song and the playable it played in.</summary>
        public void AddSongPlayInfo(AnalyticsPlayable playContext, string provider, JObject itemDetails)
        {
            Song = new JObject
            {
                ["provider"] = provider,
                ["item"] = itemDetails,
                ["playable"] = playContext == null ? null : JObject.FromObject(playContext)
            };
        }

        /// <summary>Adds the internet radio station.</summary>
        public void AddInternetRadioInfo(string name, string radioService, string serviceRef)
        {
            Radio = new JObject
            {
                ["name"] = name,
                ["service"] = radioService,
                ["service_ref"] = serviceRef
            };
        }
    }

    /// <summary>
    /// Turns each analytics domain event into an <see cref="AnalyticsEvent"/> and queues it on the batcher.
    /// </summary>
    public class AnalyticsEventListener : IEventListener
    {
        private readonly IAnalyticsBatcher _batcher;

        /// <summary>Creates the listener.</summary>
        public AnalyticsEventListener(IAnalyticsBatcher batcher)
        {
            _batcher = batcher;
        }

        /// <inheritdoc />
        public void OnEvent(IDomainEvent domainEvent)
        {
            if (!domainEvent.IsAnalyticsEvent)
            {
                return;
            }
            var analyticsEvent = new AnalyticsEvent();
            domainEvent.PopulateAnalyticsEvent(ref analyticsEvent);
            if (analyticsEvent != null)
            {
                _batcher.Add(analyticsEvent);
            }
        }
    }
}
