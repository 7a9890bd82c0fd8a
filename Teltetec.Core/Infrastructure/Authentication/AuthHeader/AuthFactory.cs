// Replaces the maker's missing Teltetec.Core.Infrastructure.Authentication.AuthHeader.IAuthFactory and AuthFactory.
using System;
using System.Net.Http.Headers;
using System.Text;

namespace Teltetec.Core.Infrastructure.Authentication.AuthHeader
{
    /// <summary>
    /// Makes the Authorization headers the API sends.
    /// </summary>
    public interface IAuthFactory
    {
        /// <summary>The user's bearer token.</summary>
        AuthenticationHeaderValue CreateUserAuth(UserCredentials credentials);

        /// <summary>The app's client credentials.</summary>
        AuthenticationHeaderValue CreateClientAuth(string clientId, string clientSecret);
    }

    /// <summary>
    /// <c>Bearer &lt;access token&gt;</c> for users, HTTP Basic <c>clientId:clientSecret</c> for the app.
    /// </summary>
    public class AuthFactory : IAuthFactory
    {
        /// <inheritdoc />
        public AuthenticationHeaderValue CreateUserAuth(UserCredentials credentials) =>
            new AuthenticationHeaderValue("Bearer", credentials.AccessToken);

        /// <inheritdoc />
        public AuthenticationHeaderValue CreateClientAuth(string clientId, string clientSecret) =>
            new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($"{clientId}:{clientSecret}")));
    }
}
