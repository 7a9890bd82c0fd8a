// Replaces the maker's missing Teltetec.Core.Infrastructure.Authentication.AuthenticationFailureEventArgs and TokenCouldNotBeRefreshedEvent.
using System;
using Teltetec.Core.Infrastructure.EventBus;

namespace Teltetec.Core.Infrastructure.Authentication
{
    /// <summary>
    /// Why signing in to a music service failed.
    /// </summary>
    public class AuthenticationFailureEventArgs : EventArgs
    {
        /// <summary>Creates the arguments.</summary>
        public AuthenticationFailureEventArgs(string serviceId, string errorCode)
        {
            ServiceId = serviceId;
            ErrorCode = errorCode;
        }

        /// <summary>The service the user tried to sign in to.</summary>
        public string ServiceId { get; }

        /// <summary>The error code the service or the cloud gave.</summary>
        public string ErrorCode { get; }
    }

    /// <summary>
    /// Raised when the cloud refuses the stored refresh token, so the user must sign in again.
    /// </summary>
    public class TokenCouldNotBeRefreshedEvent : DomainEvent
    {
        /// <inheritdoc />
        public override string CreateLogMessage() => "The access token could not be refreshed; the user must sign in again";
    }
}
