/*
 * Domain event for starting radio playback that can also be expressed as an analytics event.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Radio;
using Teltetec.Core.Infrastructure.Analytics;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.EventBus;

namespace Teltetec.Core.Domain.DeltaModule.DomainEvents
{
    public interface IInitiateRadioPlaybackEvent : IDomainEvent
    {
        AnalyticsEvent AsAnalyticsEvent { get; }
    }
}
