// Replaces the maker's missing Teltetec.Core.Infrastructure.Authentication.UserCredentials.
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Teltetec.Core.Infrastructure.Api;

namespace Teltetec.Core.Infrastructure.Authentication
{
    /// <summary>
    /// The signed-in user's tokens, as the cloud's token endpoint returns them.
    /// </summary>
    public class UserCredentials
    {
        /// <summary>The user's id.</summary>
        [JsonProperty("user_id")]
        public string Id { get; set; }

        /// <summary>Bearer token sent with user requests.</summary>
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        /// <summary>Token exchanged for a new access token when that expires.</summary>
        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        /// <summary>Token type; "Bearer".</summary>
        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        /// <summary>Lifetime of the access token in seconds, as received.</summary>
        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        /// <summary>Scopes granted.</summary>
        [JsonProperty("scope")]
        public string Scope { get; set; }

        /// <summary>When the access token expires (server clock); null when not known.</summary>
        [JsonProperty("expires_at")]
        public DateTimeOffset? ExpiresAt { get; set; }

        /// <summary>True when the access token has expired or is about to (within 30 s).</summary>
        [JsonIgnore]
        public bool IsExpired => ExpiresAt.HasValue && ExpiresAt.Value <= ServerTime.UtcNow.AddSeconds(30);

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // A fresh token response gives only the lifetime; pin it to a time once.
            if (!ExpiresAt.HasValue && ExpiresIn > 0)
            {
                ExpiresAt = ServerTime.UtcNow.AddSeconds(ExpiresIn);
            }
        }
    }
}
