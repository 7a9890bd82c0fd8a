// Replaces the maker's missing Teltetec.Core.Domain.SearchBrowse.Model.ItemResultType (members from the callers in Raldalia.Application/Raldalia.Core.Domain/Raldalia.Droid).
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Teltetec.Core.Domain.SearchBrowse.Model
{
    /// <summary>
    /// Kinds of content: the upper-case members are the sections of the home view as the cloud
    /// names them, the others the item kinds of groups, search results and filters. JSON carries the
    /// member name as written here ("Song", "InternetRadio"); query strings carry it in lower case.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ItemResultType
    {
        /// <summary>Not known.</summary>
        Unknown = 0,
        /// <summary>Home section of artists.</summary>
        ARTISTS,
        /// <summary>Home section of playlists (of one service).</summary>
        PLAYLISTS,
        /// <summary>Home section of radio stations.</summary>
        RADIO,
        /// <summary>Home section of Play Me mixes.</summary>
        TASTES,
        /// <summary>Home section of browsable groups.</summary>
        BROWSE,
        /// <summary>Everything (the "all" search category).</summary>
        All,
        /// <summary>An album.</summary>
        Album,
        /// <summary>An artist.</summary>
        Artist,
        /// <summary>A playlist.</summary>
        Playlist,
        /// <summary>A track (favourites and search category).</summary>
        Track,
        /// <summary>A song (search result and artist-page list).</summary>
        Song,
        /// <summary>Radio (favourites and search category).</summary>
        Radio,
        /// <summary>A radio station.</summary>
        RadioStation,
        /// <summary>A radio play list.</summary>
        RadioPlayList,
        /// <summary>The radio home.</summary>
        RadioHome,
        /// <summary>A Play Me mix.</summary>
        MyMix,
        /// <summary>An internet radio station (search result).</summary>
        InternetRadio,
        /// <summary>Stations (recommendation kind).</summary>
        Stations,
        /// <summary>Recent activity.</summary>
        LastActivity,
        /// <summary>A group of recently played or listed content.</summary>
        RecentlyPlayedGroup,
        /// <summary>A related artist.</summary>
        RelatedArtist,
        /// <summary>Browse.</summary>
        Browse,
        /// <summary>A browsable group.</summary>
        BrowsableGroup,
        /// <summary>A Spotify artist.</summary>
        SpotifyArtist,
        /// <summary>A Spotify playlist.</summary>
        SpotifyPlaylist
    }
}
