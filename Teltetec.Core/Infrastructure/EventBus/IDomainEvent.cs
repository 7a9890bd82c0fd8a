// Replaces the maker's missing Teltetec.Core.Infrastructure.EventBus.IDomainEvent, DomainEvent, IHandles and IEventListener.
using System;
using Teltetec.Core.Infrastructure.Analytics;

namespace Teltetec.Core.Infrastructure.EventBus
{
    /// <summary>
    /// Something that happened in the app, raised through <see cref="EventBus"/>.
    /// </summary>
    public interface IDomainEvent
    {
        /// <summary>True when the event is also sent to analytics.</summary>
        bool IsAnalyticsEvent { get; }

        /// <summary>A line for the log, or null for none.</summary>
        string CreateLogMessage();

        /// <summary>Fills in the analytics record for this event.</summary>
        void PopulateAnalyticsEvent(ref AnalyticsEvent analyticsEvent);
    }

    /// <summary>
    /// Base of domain events: no analytics and no log line unless overridden.
    /// </summary>
    public abstract class DomainEvent : IDomainEvent
    {
        /// <summary>When the event was created.</summary>
        public DateTimeOffset Timestamp { get; } = DateTimeOffset.UtcNow;

        /// <inheritdoc />
        public virtual bool IsAnalyticsEvent => false;

        /// <inheritdoc />
        public virtual string CreateLogMessage() => null;

        /// <inheritdoc />
        public virtual void PopulateAnalyticsEvent(ref AnalyticsEvent analyticsEvent)
        {
        }
    }

    /// <summary>
    /// A handler of one event type, registered with <see cref="EventBus.RegisterEventHandler{THandler,TEvent}"/>.
    /// </summary>
    public interface IHandles<in TEvent>
    {
        /// <summary>Handles the event.</summary>
        void Handle(TEvent args);
    }

    /// <summary>
    /// Receives every event raised (except ignored types).
    /// </summary>
    public interface IEventListener
    {
        /// <summary>Called for each event.</summary>
        void OnEvent(IDomainEvent domainEvent);
    }
}
