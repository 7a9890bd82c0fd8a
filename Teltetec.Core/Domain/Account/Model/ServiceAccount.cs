// Stands in for the maker's missing Teltetec.Core.Domain.Account.Model.ServiceAccount and AccountPlaybackState.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Teltetec.Core.Domain.Account.Model
{
    /// <summary>
    /// Whether content of a music service can be played, as worked out by <see cref="IServiceAccounts"/>.
    /// </summary>
    public enum AccountPlaybackState
    {
        /// <summary>The content can be played.</summary>
        Ok,
        /// <summary>The user's account with the service is disabled.</summary>
        Disabled,
        /// <summary>The user must sign in to the service first.</summary>
        RequiresSignIn,
        /// <summary>No account, or the speaker lacks a protocol the service streams with.</summary>
        LacksCapability,
        /// <summary>No signed-in service can play dynamic content (mixes).</summary>
        LacksDynamicPlaybackCapability
    }

    /// <summary>
    /// A music service the user can link, with its sign-in state (an element of GET v1/user/services).
    /// Round-trips through JSON as a navigation parameter, so every stored member has a setter.
    /// </summary>
    public class ServiceAccount
    {
        /// <summary>Service id, e.g. "spotify".</summary>
        [JsonProperty("id")]
        public string ServiceId { get; set; }

        /// <summary>Display name.</summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>Icon image.</summary>
        [JsonProperty("icon")]
        public Uri Icon { get; set; }

        /// <summary>True when the user has linked the service.</summary>
        [JsonProperty("signed_in")]
        public bool IsSignedIn { get; set; }

        /// <summary>False for services that play without an account.</summary>
        [JsonProperty("can_sign_in")]
        public bool CanSignIn { get; set; }

        /// <summary>True when the service reports the user's account as disabled.</summary>
        [JsonProperty("account_disabled")]
        public bool IsAccountDisabled { get; set; }

        /// <summary>Whether playlists of this service can be listed track by track.</summary>
        [JsonProperty("can_list_tracks")]
        public bool CanListTracks { get; set; }

        /// <summary>Whether playback is handed to the service's own app.</summary>
        [JsonProperty("playback_uses_launcher")]
        public bool PlaybackUsesLauncher { get; set; }

        /// <summary>Whether the service can play on its own remote devices.</summary>
        [JsonProperty("remote_playback_supported")]
        public bool RemotePlaybackSupported { get; set; }

        /// <summary>URI scheme of the service's app, or null.</summary>
        [JsonProperty("launcher")]
        public string Launcher { get; set; }

        /// <summary>Whether the service can play dynamic content (mixes made from the taste profile).</summary>
        [JsonProperty("can_play_dynamic")]
        public bool CanPlayDynamic { get; set; }

        /// <summary>Protocols a speaker needs to stream this service ("http", "https"); empty for any.</summary>
        [JsonProperty("protocols")]
        public List<string> Protocols { get; set; } = new List<string>();

        /// <summary>
        /// Starts the sign-in to this service; the outcome arrives through the events of
        /// <see cref="IServiceAccounts"/>. Null on accounts that did not come from ServiceAccounts.
        /// </summary>
        [JsonIgnore]
        public Action SignInAction { get; internal set; }
    }
}
