/*
 * Variant of the liked-song event that changes only its wording and action type. The log reads
 * "Disliked song" and the action type is Dislike, while the base class fills the rest of the
 * analytics fields.
 */
using Teltetec.Core.Infrastructure.Analytics;
using Teltetec.Core.Infrastructure.Analytics.SchemaTypes;
using Newtonsoft.Json.Linq;

namespace Teltetec.Core.Domain.DeltaModule.DomainEvents
{
    public class DislikedRadioStationSongEvent : LikedRadioStationSongEvent
    {
        public DislikedRadioStationSongEvent(AnalyticsPlayable playContext, int? offset, string provider, JObject itemDetails) : base(playContext, offset, provider, itemDetails){}

        protected override string ActionText => "Disliked";

        protected override void SetActionType(AnalyticsEvent analyticsEvent) => analyticsEvent.SetActionType(AnalyticsActionType.Dislike);
    }
}
