/*
 * Analytics domain event for liking a song, and the base for the disliked, unliked and undisliked
 * variants. Subclasses override only ActionText and SetActionType. PopulateAnalyticsEvent fills
 * the event type, target type, song details and offset the same way for all four.
 */
using Teltetec.Core.Infrastructure.Analytics;
using Teltetec.Core.Infrastructure.Analytics.SchemaTypes;
using Teltetec.Core.Infrastructure.EventBus;
using Newtonsoft.Json.Linq;

namespace Teltetec.Core.Domain.DeltaModule.DomainEvents
{
    public class LikedRadioStationSongEvent : DomainEvent
    {
        public LikedRadioStationSongEvent(AnalyticsPlayable playContext,int? offset, string provider, JObject itemDetails)
        {
            PlayContext = playContext;
            Provider = provider;
            Offset = offset;
            ItemDetails = itemDetails;
        }
        public AnalyticsPlayable PlayContext { get; }
        public string Provider { get; }
        public JObject ItemDetails { get; }
        public int? Offset { get; }
        public override bool IsAnalyticsEvent => true;

        /// <summary>
        /// Feeds CreateLogMessage, so the base class logs "Liked song".
        /// </summary>
        protected virtual string ActionText => "Liked";

        public override string CreateLogMessage()
        {
            return $"{ActionText} song";
        }

        /// <summary>
        /// Fills the caller's event in place. It sets the on-demand music event type, then the
        /// action type through the overridable hook, then the playable target and the song details
        /// built from context, provider and item details. The offset is copied last and may be
        /// null.
        /// </summary>
        public override void PopulateAnalyticsEvent(ref AnalyticsEvent analyticsEvent)
        {
            analyticsEvent.SetEventType( AnalyticsEventType.OnDemandMusicTrafficMonitoring);
            SetActionType(analyticsEvent);
            analyticsEvent.SetTargetType( AnalyticsTargetType.Playable);
            analyticsEvent.AddSongPlayInfo(PlayContext,Provider,ItemDetails);
            analyticsEvent.Offset = Offset;
        }
        protected virtual void SetActionType(AnalyticsEvent analyticsEvent) => analyticsEvent.SetActionType(AnalyticsActionType.Like);
    }
}
