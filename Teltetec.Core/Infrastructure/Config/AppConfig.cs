// Replaces the maker's missing Teltetec.Core.Infrastructure.Config content: AppConfig, ServiceConfig,
// UpsellInfo, ThirdPartyServiceConfig and UserLanguageChangedEvent.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Teltetec.Core.Domain.Account.Model.FederatedLogin;
using Teltetec.Core.Infrastructure.EventBus;

namespace Teltetec.Core.Infrastructure.Config
{
    /// <summary>
    /// The app's configuration from the cloud for the user's territory: music services, linked
    /// services, login providers and the login mode.
    /// </summary>
    public class AppConfig
    {
        /// <summary>The music services offered.</summary>
        [JsonProperty("services")]
        public List<ServiceConfig> Services { get; set; } = new List<ServiceConfig>();

        /// <summary>Third-party services and how they are linked.</summary>
        [JsonProperty("third_party_services")]
        public List<ThirdPartyServiceConfig> ThirdPartyServiceConfigs { get; set; } = new List<ThirdPartyServiceConfig>();

        /// <summary>Federated login providers offered on the sign-in screen.</summary>
        [JsonProperty("login_providers")]
        public List<LoginProvider> LoginProviders { get; set; } = new List<LoginProvider>();

        /// <summary>True where users sign in with a mobile number rather than e-mail.</summary>
        [JsonProperty("mobile_login_territory")]
        public bool IsMobileLoginTerritory { get; set; }

        /// <summary>When this config was fetched (set by the config manager).</summary>
        [JsonProperty("fetched_at")]
        public DateTimeOffset FetchedAt { get; set; }

        /// <summary>True when fetched for a signed-in user (set by the config manager).</summary>
        [JsonProperty("is_user_config")]
        public bool IsUserConfig { get; set; }

        /// <summary>The services matching <paramref name="predicate"/>.</summary>
        public List<ServiceConfig> GetServicesThat(Func<ServiceConfig, bool> predicate) =>
            (Services ?? new List<ServiceConfig>()).Where(predicate).ToList();
    }

    /// <summary>
    /// A music service as configured for the territory.
    /// </summary>
    public class ServiceConfig
    {
        /// <summary>Service id, e.g. "spotify".</summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>Display name.</summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>True when the service can play dynamic content (mixes, artist radio).</summary>
        [JsonProperty("can_play_dynamic")]
        public bool CanPlayDynamic { get; set; }

        /// <summary>True when the user can link an account.</summary>
        [JsonProperty("can_sign_in")]
        public bool CanSignIn { get; set; }

        /// <summary>Offer shown to users without an account, or null.</summary>
        [JsonProperty("upsell")]
        public UpsellInfo UpsellInfo { get; set; }
    }

    /// <summary>
    /// An offer to sign up to a service.
    /// </summary>
    public class UpsellInfo
    {
        /// <summary>Where the offer leads.</summary>
        [JsonProperty("link_uri")]
        public string LinkUri { get; set; }

        /// <summary>The offer's picture.</summary>
        [JsonProperty("image_uri")]
        public string ImageUri { get; set; }

        /// <summary>The offer's text.</summary>
        [JsonProperty("text")]
        public string Text { get; set; }
    }

    /// <summary>
    /// A third-party service.
    /// </summary>
    public class ThirdPartyServiceConfig
    {
        /// <summary>Service id, e.g. "spotify".</summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>True when the app may only link to the service's own app.</summary>
        [JsonProperty("is_link_only")]
        public bool IsLinkOnly { get; set; }
    }

    /// <summary>
    /// Raised when the phone's language differs from the one last seen.
    /// </summary>
    public class UserLanguageChangedEvent : DomainEvent
    {
        /// <summary>Creates the event.</summary>
        public UserLanguageChangedEvent(string previousLanguage, string newLanguage)
        {
            PreviousLanguage = previousLanguage;
            NewLanguage = newLanguage;
        }

        /// <summary>The language before.</summary>
        public string PreviousLanguage { get; }

        /// <summary>The language now.</summary>
        public string NewLanguage { get; }

        /// <inheritdoc />
        public override string CreateLogMessage() => $"User language changed from {PreviousLanguage} to {NewLanguage}";
    }
}
