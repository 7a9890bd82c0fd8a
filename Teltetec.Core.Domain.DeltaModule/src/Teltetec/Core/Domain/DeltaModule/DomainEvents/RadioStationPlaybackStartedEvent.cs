/*
 * Domain event raised when an internet radio station starts playing. It carries the station name,
 * service reference, service name and an optional preset number. PopulateAnalyticsEvent fills the
 * supplied event as a content start on an internet radio station and keeps a reference to it,
 * which AsAnalyticsEvent then returns.
 */
using Teltetec.Core.Infrastructure.Analytics;
using Teltetec.Core.Infrastructure.Analytics.SchemaTypes;
using Teltetec.Core.Infrastructure.EventBus;

namespace Teltetec.Core.Domain.DeltaModule.DomainEvents
{
    public class RadioStationPlaybackStartedEvent : IInitiateRadioPlaybackEvent
    {
        /// <summary>
        /// Set only by PopulateAnalyticsEvent; before that call AsAnalyticsEvent returns the
        /// field's default.
        /// </summary>
        private AnalyticsEvent _analyticsEvent;

        public RadioStationPlaybackStartedEvent(string name, string serviceRef, string serviceName, int? presetId)
        {
            Name = name;
            ServiceRef = serviceRef;
            RadioService = serviceName;
            PresetId = presetId;
        }

        public string Name { get; }
        public string ServiceRef { get; }
        public string RadioService { get; }
        public int? PresetId { get; }
        public bool IsAnalyticsEvent => true;
        public AnalyticsEvent AsAnalyticsEvent => _analyticsEvent;

        public string CreateLogMessage()
        {
            // Example: service "Radio", name "Jazz" and reference "s123" give "Started playback of
            // Radio station:Jazz(s123)".
            return $"Started playback of {RadioService} station:{Name}({ServiceRef})";
        }

        public void PopulateAnalyticsEvent(ref AnalyticsEvent analyticsEvent)
        {
            _analyticsEvent = analyticsEvent;
            analyticsEvent.SetEventType(AnalyticsEventType.OnDemandAudioTrafficMonitoring);
            analyticsEvent.SetActionType(AnalyticsActionType.ContentStart);
            analyticsEvent.SetTargetType(AnalyticsTargetType.InternetRadioStation);
            analyticsEvent.AddInternetRadioInfo(Name, RadioService, ServiceRef);
            // A null PresetId is passed through, which marks playback that did not start from a
            // preset.
            analyticsEvent.PresetNumber = PresetId;
        }
    }
}
