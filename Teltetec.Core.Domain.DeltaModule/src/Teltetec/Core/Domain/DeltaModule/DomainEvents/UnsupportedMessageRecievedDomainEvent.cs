using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Infrastructure.EventBus;
using Sockets.Plugin.Abstractions;

namespace Teltetec.Core.Domain.DeltaModule.DomainEvents
{
    /// <summary>
    /// Raised when instruction set cannot be analized based on udp data being sent/received from the device
    /// </summary>
    public class UnsupportedMessageRecievedDomainEvent : DomainEvent
    {
        /// <summary>
        /// Carries the raw UDP args of a message that could not be read.
        /// </summary>
        public UnsupportedMessageRecievedDomainEvent(bool isStateChange, UdpSocketMessageReceivedEventArgs args)
        {
            IsStageChange = isStateChange;
            Args = args;
        }
        /// <summary>
        /// Holds the isStateChange flag passed to the constructor.
        /// </summary>
        public bool IsStageChange { get; }
        /// <summary>
        /// The event args being processed
        /// </summary>
        public UdpSocketMessageReceivedEventArgs Args { get; }
        /// <summary>
        /// The created log message
        /// </summary>
        /// <returns>The formatted log message</returns>
        public override string CreateLogMessage() =>$"{nameof(UnsupportedMessageRecievedDomainEvent)}. IsStateChange?:{IsStageChange}";
    }
}
