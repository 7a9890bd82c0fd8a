using Teltetec.Core.Infrastructure.Analytics;
using Teltetec.Core.Infrastructure.EventBus;

namespace Teltetec.Core.Domain.DeltaModule.DomainEvents
{
    /// <summary>
    /// Rasied when the focus is changed by the user to be on speakers
    /// </summary>
    public class AudioDeviceFocusEvent : IDomainEvent
    {
        /// <summary>
        /// Only a focus signal: no analytics, no log message.
        /// </summary>
        public bool IsAnalyticsEvent => false;
        public string CreateLogMessage()
        {
            return null;
        }
        public void PopulateAnalyticsEvent(ref AnalyticsEvent analyticsEvent)
        {
        }
    }
}
