// Replaces the maker's missing Teltetec.Core.Domain.SearchBrowse.SearchBrowse.Model types: TrackListing,
// PlaylistListing and RemoteDevice (written from the see-all, details and speaker-choice screens in Raldalia.Application).
using System.Collections.Generic;
using Newtonsoft.Json;
using Teltetec.Core.Infrastructure.CoreTypes;

namespace Teltetec.Core.Domain.SearchBrowse.SearchBrowse.Model
{
    /// <summary>
    /// A page of tracks and the number there are in all.
    /// </summary>
    public class TrackListing
    {
        /// <summary>Number of tracks in all.</summary>
        [JsonProperty("total_track_count")]
        public int TotalTrackCount { get; set; }

        /// <summary>The tracks of this page.</summary>
        [JsonProperty("tracks")]
        public List<Track> Tracks { get; set; } = new List<Track>();
    }

    /// <summary>
    /// A page of playlists or albums and the number there are in all.
    /// </summary>
    public class PlaylistListing
    {
        /// <summary>Number of playlists in all.</summary>
        [JsonProperty("total_playlist_count")]
        public int TotalPlaylistCount { get; set; }

        /// <summary>The playlists of this page.</summary>
        [JsonProperty("playlists")]
        public List<Playlist> Playlists { get; set; } = new List<Playlist>();
    }

    /// <summary>
    /// A device a music service can play on directly (e.g. a speaker linked to the service).
    /// </summary>
    public class RemoteDevice
    {
        /// <summary>The service's id of the device.</summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>Display name.</summary>
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
