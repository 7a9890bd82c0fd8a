// Replaces the maker's missing Teltetec.Core.Domain.Playables.Model types: Playable, Parameters, Filters,
// ServicePlayable and PlayableError (written from Raldalia.Application PlayabilityService, PlayerViewModel, PlayerMenuViewModel
// and Raldalia.Core.Domain PresetCache/PresetInfo).
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.CoreTypes;

namespace Teltetec.Core.Domain.Playables.Model
{
    /// <summary>
    /// Something the cloud made playable for the user's speakers: a playlist, album, artist radio,
    /// internet radio station or taste (Play Me) mix. Speakers play it by its <see cref="Id"/>.
    /// </summary>
    public class Playable
    {
        private JObject _rawParameters;
        private Parameters _parameters;

        /// <summary>The playable's id (what a speaker preset stores).</summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>Display name.</summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>Id of the user (or listener profile) it was made for.</summary>
        [JsonProperty("user_id")]
        public string UserId { get; set; }

        /// <summary>First name of the profile's owner.</summary>
        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        /// <summary>Last name of the profile's owner.</summary>
        [JsonProperty("last_name")]
        public string LastName { get; set; }

        /// <summary>Artwork sets (the first one is shown).</summary>
        [JsonProperty("image_set")]
        public List<Thumbnails> ImageSet { get; set; }

        /// <summary>Artwork when there is no image set.</summary>
        [JsonProperty("image_uris")]
        public Thumbnails ImageUris { get; set; }

        /// <summary>What the playable is made from, read from <see cref="RawParameters"/>.</summary>
        [JsonIgnore]
        public Parameters Parameters => _parameters ?? (_parameters = _rawParameters?.ToObject<Parameters>());

        /// <summary>The parameters exactly as the cloud sent them (passed on to analytics).</summary>
        [JsonProperty("parameters")]
        public JObject RawParameters
        {
            get { return _rawParameters; }
            set
            {
                _rawParameters = value;
                _parameters = null;
            }
        }
    }

    /// <summary>
    /// What a playable is made from: its kind, service and, for taste mixes, mode and genres.
    /// </summary>
    public class Parameters
    {
        /// <summary>"playlist", "album", "artist", "internetradio" or "taste".</summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>Service id of the content.</summary>
        [JsonProperty("service")]
        public string Service { get; set; }

        /// <summary>Mode of a taste mix: "default", "discovery" or "favourites".</summary>
        [JsonProperty("mode")]
        public string Mode { get; set; }

        /// <summary>Filters of a taste mix.</summary>
        [JsonProperty("filters")]
        public Filters Filters { get; set; }

        /// <summary>True for a taste mix in discovery mode.</summary>
        [JsonIgnore]
        public bool IsDiscoveryMode => Mode == "discovery";

        /// <summary>True for a taste mix in favourites mode.</summary>
        [JsonIgnore]
        public bool IsFavouritesMode => Mode == "favourites";

        /// <summary>True for a taste mix (a variant of the user's taste, possibly narrowed to genres).</summary>
        [JsonIgnore]
        public bool IsTasteVariant => GetUnderlyingType() == "taste";

        /// <summary>The kind of content the playable plays, in lower case; null when unknown.</summary>
        public string GetUnderlyingType() => Type?.ToLowerInvariant();
    }

    /// <summary>
    /// Filters narrowing a taste mix.
    /// </summary>
    public class Filters
    {
        /// <summary>Genres the mix is limited to.</summary>
        [JsonProperty("genres")]
        public List<Genre> Genres { get; set; }
    }

    /// <summary>
    /// A playable made by a music service itself; its <see cref="Ref"/> opens or plays it there.
    /// </summary>
    public class ServicePlayable
    {
        /// <summary>The service's reference (an app URI or an id for remote playback).</summary>
        [JsonProperty("ref")]
        public string Ref { get; set; }
    }

    /// <summary>
    /// Why a playable could not be made.
    /// </summary>
    public class PlayableError : ApiErrorInfo
    {
        /// <summary>Reasons.</summary>
        public enum Reason
        {
            /// <summary>Not known.</summary>
            Unknown,
            /// <summary>None of the content's tracks can be played.</summary>
            PlayableTracksMissing,
            /// <summary>The content does not exist (any more).</summary>
            ContentNotFound
        }

        /// <summary>The reason.</summary>
        public Reason ErrorReason { get; set; }

        /// <summary>
        /// Reads an error response <c>{ "error": "playable_tracks_missing" | "content_not_found" | ... }</c>.
        /// </summary>
        internal static PlayableError From(ApiResponse<string> response)
        {
            string code = null;
            try
            {
                code = JObject.Parse(response.ResponseBody ?? "{}").Value<string>("error");
            }
            catch (JsonException)
            {
                // Not JSON: judged by the status code alone.
            }

            var reason = code == "playable_tracks_missing" ? Reason.PlayableTracksMissing
                : code == "content_not_found" || response.StatusCode == System.Net.HttpStatusCode.NotFound ? Reason.ContentNotFound
                : Reason.Unknown;
            return new PlayableError { ErrorReason = reason, StatusCode = response.StatusCode };
        }
    }
}
