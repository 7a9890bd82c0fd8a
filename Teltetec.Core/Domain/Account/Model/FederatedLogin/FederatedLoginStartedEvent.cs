// Stands in for the maker's missing Teltetec.Core.Domain.Account.Model.FederatedLogin.FederatedLoginStartedEvent.
using Teltetec.Core.Infrastructure.EventBus;

namespace Teltetec.Core.Domain.Account.Model.FederatedLogin
{
    /// <summary>
    /// Raised when the user starts signing in with a federated provider (for the log).
    /// </summary>
    public class FederatedLoginStartedEvent : DomainEvent
    {
        /// <summary>Makes the event for a provider.</summary>
        public FederatedLoginStartedEvent(string providerId)
        {
            ProviderId = providerId;
        }

        /// <summary>The provider id.</summary>
        public string ProviderId { get; }

        /// <inheritdoc />
        public override string CreateLogMessage() => $"Federated login started with {ProviderId}";
    }
}
