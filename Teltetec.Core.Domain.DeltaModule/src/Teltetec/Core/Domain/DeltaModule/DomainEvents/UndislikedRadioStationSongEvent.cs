/*
 * Variant of the liked-song event that logs "Undisliked song" and sets the Undislike action type.
 * All other analytics fields come from the base class unchanged.
 */
using Teltetec.Core.Infrastructure.Analytics;
using Teltetec.Core.Infrastructure.Analytics.SchemaTypes;
using Newtonsoft.Json.Linq;

namespace Teltetec.Core.Domain.DeltaModule.DomainEvents
{
    public class UndislikedRadioStationSongEvent : LikedRadioStationSongEvent
    {
        public UndislikedRadioStationSongEvent(AnalyticsPlayable playContext, int? offset, string provider, JObject itemDetails) : base(playContext, offset, provider, itemDetails) { }

        protected override string ActionText => "Undisliked";

        protected override void SetActionType(AnalyticsEvent analyticsEvent) => analyticsEvent.SetActionType(AnalyticsActionType.Undislike);
    }
}
