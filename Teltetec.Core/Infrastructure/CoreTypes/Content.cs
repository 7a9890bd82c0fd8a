// Replaces the maker's missing Teltetec.Core.Infrastructure.CoreTypes content model (Content and its
// subclasses). JSON names are lower snake_case, as in the repo's own DTOs.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Teltetec.Core.Infrastructure.CoreTypes
{
    /// <summary>
    /// Anything that can be shown and played: the root of the content model.
    /// </summary>
    public class Content
    {
        /// <summary>Identifier (the service's reference for service content).</summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>Display name.</summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>Artwork in several sizes.</summary>
        [JsonProperty("image_url")]
        public Thumbnails ImageUrl { get; set; }

        /// <summary>Text for logs.</summary>
        public override string ToString() => $"{GetType().Name} {Id} '{Name}'";
    }

    /// <summary>
    /// Content that belongs to one music or radio service.
    /// </summary>
    public class ServiceContent : Content
    {
        /// <summary>Service id, e.g. "spotify".</summary>
        [JsonProperty("service")]
        public string Service { get; set; }

        /// <summary>Kind of item: "album", "playlist", "artist", "track", "radio", ...</summary>
        [JsonProperty("type")]
        public string Type { get; set; }
    }

    /// <summary>
    /// A playlist or an album.
    /// </summary>
    public class Playlist : ServiceContent
    {
        /// <summary>Artist (for albums).</summary>
        [JsonProperty("artist_name")]
        public string ArtistName { get; set; }

        /// <summary>Number of tracks.</summary>
        [JsonProperty("track_count")]
        public int TrackCount { get; set; }

        /// <summary>Release date (albums), if known.</summary>
        [JsonProperty("release_date")]
        public DateTime? ReleaseDate { get; set; }

        /// <summary>Who made the playlist.</summary>
        [JsonProperty("creator")]
        public Creator Creator { get; set; }
    }

    /// <summary>
    /// A song.
    /// </summary>
    public class Track : ServiceContent
    {
        /// <summary>Main artist's name.</summary>
        [JsonProperty("artist_name")]
        public string ArtistName { get; set; }

        /// <summary>Album name.</summary>
        [JsonProperty("album_name")]
        public string AlbumName { get; set; }

        /// <summary>The artists, as service content.</summary>
        [JsonProperty("artists")]
        public List<ServiceContent> Artists { get; set; }

        /// <summary>False when the service cannot play the track; null when unknown.</summary>
        [JsonProperty("available")]
        public bool? Available { get; set; }

        /// <summary>Audio codec, e.g. "FLAC" or "MP3".</summary>
        [JsonProperty("codec")]
        public string Codec { get; set; }

        /// <summary>Length in seconds.</summary>
        [JsonProperty("duration")]
        public double Duration { get; set; }

        /// <summary>What the player may do while it plays.</summary>
        [JsonProperty("controls")]
        public PlaybackControls Controls { get; set; }
    }

    /// <summary>
    /// A radio station, or a group (category) of stations.
    /// </summary>
    public class RadioStationGroup : ServiceContent
    {
        /// <summary>Description text.</summary>
        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>True for a playable station, false for a category holding more.</summary>
        [JsonProperty("is_station")]
        public bool IsStation { get; set; }

        /// <summary>What the player may do while it plays.</summary>
        [JsonProperty("controls")]
        public PlaybackControls Controls { get; set; }
    }

    /// <summary>
    /// Content made on the fly by the cloud (mixes, artist radio) rather than a fixed list.
    /// </summary>
    public class DynamicContent : Content
    {
    }

    /// <summary>
    /// A personal mix.
    /// </summary>
    public class MyMix : DynamicContent
    {
        /// <summary>Genres it draws on.</summary>
        [JsonProperty("genres")]
        public List<Genre> Genres { get; set; }

        /// <summary>"default", "discovery" or "favourites".</summary>
        [JsonProperty("mode")]
        public string Mode { get; set; }

        /// <summary>Artwork sets.</summary>
        [JsonProperty("image_set")]
        public List<Thumbnails> ImageSet { get; set; }
    }

    /// <summary>
    /// An artist (played as artist radio).
    /// </summary>
    public class Artist : DynamicContent
    {
        /// <summary>Biography, when the cloud has one.</summary>
        [JsonProperty("bio")]
        public ArtistBio Bio { get; set; }

        /// <summary>Artists like this one (filled by the single-artist request).</summary>
        [JsonProperty("similar_artists")]
        public List<Artist> SimilarArtists { get; set; }
    }

    /// <summary>
    /// An artist's biography.
    /// </summary>
    public class ArtistBio
    {
        /// <summary>The text.</summary>
        [JsonProperty("text")]
        public string Text { get; set; }

        /// <summary>Link to the full article (e.g. Wikipedia).</summary>
        [JsonProperty("link")]
        public string Link { get; set; }
    }
}
