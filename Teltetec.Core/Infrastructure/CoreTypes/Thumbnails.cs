// Replaces the maker's missing Teltetec.Core.Infrastructure.CoreTypes helper types: Thumbnails,
// PlaybackControls, Creator, Genre and AffinityGenre.
using System;
using Newtonsoft.Json;

namespace Teltetec.Core.Infrastructure.CoreTypes
{
    /// <summary>
    /// One picture in several sizes (edge length in pixels).
    /// </summary>
    public class Thumbnails
    {
        /// <summary>64 px.</summary>
        [JsonProperty("image_64")]
        public Uri Image64Uri { get; set; }

        /// <summary>160 px.</summary>
        [JsonProperty("image_160")]
        public Uri Image160Uri { get; set; }

        /// <summary>300 px.</summary>
        [JsonProperty("image_300")]
        public Uri Image300Uri { get; set; }

        /// <summary>640 px; null when there is no full-screen size.</summary>
        [JsonProperty("image_640")]
        public Uri Image640Uri { get; set; }

        /// <summary>The largest size present.</summary>
        [JsonIgnore]
        public Uri Biggest => Image640Uri ?? Image300Uri ?? Image160Uri ?? Image64Uri;
    }

    /// <summary>
    /// What the player may do with the current item.
    /// </summary>
    public class PlaybackControls
    {
        /// <summary>Skipping forward is allowed.</summary>
        [JsonProperty("can_skip_next")]
        public bool CanSkipNext { get; set; }

        /// <summary>Skipping back is allowed.</summary>
        [JsonProperty("can_skip_prev")]
        public bool CanSkipPrev { get; set; }
    }

    /// <summary>
    /// Who made a playlist.
    /// </summary>
    public class Creator
    {
        /// <summary>Creator's display name.</summary>
        [JsonProperty("name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// A music genre.
    /// </summary>
    public class Genre
    {
        /// <summary>Genre id.</summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>Display name.</summary>
        [JsonProperty("name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// A genre in the user's taste profile, weighted by how many liked artists belong to it.
    /// </summary>
    public class AffinityGenre
    {
        /// <summary>Display name.</summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>Number of liked artists in the genre.</summary>
        [JsonProperty("liked_artists")]
        public int LikedArtists { get; set; }
    }
}
