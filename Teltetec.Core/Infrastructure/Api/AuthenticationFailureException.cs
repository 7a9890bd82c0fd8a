// Replaces the maker's missing Teltetec.Core.Infrastructure.Api.AuthenticationFailureException.
using System;

namespace Teltetec.Core.Infrastructure.Api
{
    /// <summary>
    /// Thrown by <see cref="Api"/> when a request needs a signed-in user and there is none.
    /// </summary>
    public class AuthenticationFailureException : Exception
    {
        /// <summary>Creates the exception.</summary>
        public AuthenticationFailureException(string message) : base(message)
        {
        }
    }
}
