// Replaces the maker's missing Teltetec.Core.Domain.SearchBrowse.Model.SearchResult, SearchResultGroup,
// ServiceFilter, CategoryFilter and their SearchFilter (written from the search, choose-service,
// favourites and artist-selection screens in Raldalia.Application/Raldalia.Droid).
using System.Collections.Generic;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Strings;

namespace Teltetec.Core.Domain.SearchBrowse.Model
{
    /// <summary>
    /// One search hit: enough to show it and to open or play the content it stands for.
    /// </summary>
    public class SearchResult
    {
        /// <summary>Catalogue id of the hit (the artist id for artists).</summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>The service's reference of the content, used to open or play it.</summary>
        [JsonProperty("ref")]
        public string Ref { get; set; }

        /// <summary>Display name.</summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>Service id, e.g. "spotify".</summary>
        [JsonProperty("service")]
        public string Service { get; set; }

        /// <summary>The content's own type string ("album", "playlist", "song", "artist", "radio", ...).</summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>Artist, for albums and songs.</summary>
        [JsonProperty("artist_name")]
        public string ArtistName { get; set; }

        /// <summary>Description, for radio.</summary>
        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>Number of tracks, for playlists and albums.</summary>
        [JsonProperty("track_count")]
        public int TrackCount { get; set; }

        /// <summary>Artwork.</summary>
        [JsonProperty("images")]
        public Thumbnails Images { get; set; }

        /// <summary>Kind of hit: Artist, Album, Song, Playlist or InternetRadio.</summary>
        [JsonProperty("result_type")]
        public ItemResultType ResultType { get; set; }
    }

    /// <summary>
    /// The hits of one kind, with the number the cloud has in all (more can be paged in).
    /// </summary>
    public class SearchResultGroup
    {
        /// <summary>Kind of the hits.</summary>
        [JsonProperty("result_type")]
        public ItemResultType ResultType { get; set; }

        /// <summary>The hits loaded so far.</summary>
        [JsonProperty("items")]
        public List<SearchResult> Items { get; set; } = new List<SearchResult>();

        /// <summary>Number of hits the cloud has for this kind.</summary>
        [JsonProperty("total")]
        public int Total { get; set; }

        /// <summary>Heading for the group, in the app's language.</summary>
        [JsonIgnore]
        public string Name
        {
            get
            {
                switch (ResultType)
                {
                    case ItemResultType.Artist: return CoreTranslation.Get("search_group_artists");
                    case ItemResultType.Album: return CoreTranslation.Get("search_group_albums");
                    case ItemResultType.Song: return CoreTranslation.Get("search_group_songs");
                    case ItemResultType.Playlist: return CoreTranslation.Get("search_group_playlists");
                    case ItemResultType.InternetRadio: return CoreTranslation.Get("search_category_radio");
                    default: return ResultType.ToString();
                }
            }
        }

        /// <summary>True when the cloud has more hits than loaded.</summary>
        [JsonIgnore]
        public bool HasMore => Items != null && Items.Count < Total;
    }

    /// <summary>
    /// What a filter selects: a service (<see cref="Id"/>) or a kind of content (<see cref="ResultType"/>).
    /// </summary>
    public class SearchFilter
    {
        /// <summary>Service id, or "all".</summary>
        public string Id { get; set; }

        /// <summary>Kind of content; <see cref="ItemResultType.All"/> for every kind.</summary>
        public ItemResultType ResultType { get; set; }
    }

    /// <summary>
    /// A filter shown as a choice: its label and whether it is the chosen one.
    /// </summary>
    public abstract class FilterOption : MvxNotifyPropertyChanged
    {
        private bool _isSelected;

        /// <summary>The filter.</summary>
        public SearchFilter Filter { get; set; }

        /// <summary>Label.</summary>
        public string DisplayName { get; set; }

        /// <summary>True for the chosen filter.</summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
    }

    /// <summary>
    /// Restricts search and listings to one of the user's services (or "all").
    /// </summary>
    public class ServiceFilter : FilterOption
    {
    }

    /// <summary>
    /// Restricts search to one kind of content (or all kinds).
    /// </summary>
    public class CategoryFilter : FilterOption
    {
    }
}
