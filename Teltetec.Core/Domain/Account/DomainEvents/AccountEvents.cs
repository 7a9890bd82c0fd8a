// Stands in for the maker's missing Teltetec.Core.Domain.Account.DomainEvents (UserSignedInEvent,
// UserSignedOutEvent, ServiceSignedInEvent).
using Teltetec.Core.Infrastructure.EventBus;

namespace Teltetec.Core.Domain.Account.DomainEvents
{
    /// <summary>
    /// Raised by UserAccount after a user signs in (handlers reset config and clear the cache).
    /// </summary>
    public class UserSignedInEvent : DomainEvent
    {
        /// <summary>Makes the event for a user.</summary>
        public UserSignedInEvent(string userId)
        {
            UserId = userId;
        }

        /// <summary>The user's id, may be null.</summary>
        public string UserId { get; }

        /// <inheritdoc />
        public override string CreateLogMessage() => $"User signed in ({UserId})";
    }

    /// <summary>
    /// Raised by UserAccount after the user signs out (handlers clear caches, config and service
    /// accounts, sign out of federated providers and show login).
    /// </summary>
    public class UserSignedOutEvent : DomainEvent
    {
        /// <inheritdoc />
        public override string CreateLogMessage() => "User signed out";
    }

    /// <summary>
    /// Raised by ServiceAccounts when a music service has been linked (handlers clear the cache).
    /// </summary>
    public class ServiceSignedInEvent : DomainEvent
    {
        /// <summary>Makes the event for a service.</summary>
        public ServiceSignedInEvent(string serviceId)
        {
            ServiceId = serviceId;
        }

        /// <summary>The linked service's id.</summary>
        public string ServiceId { get; }

        /// <inheritdoc />
        public override string CreateLogMessage() => $"Signed in to service {ServiceId}";
    }
}
