// Replaces the maker's missing Teltetec.Core.Domain.TasteProfile.Model data types: UserTasteProfile,
// TasteProfileItem, ProfileCategoryItem, ProfileCategory and TrackProfileStatus (written from the favourites,
// personalisation, details, player and profile screens in Raldalia.Application and Raldalia.Core.Domain FtuProfileSetupStage).
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json;
using Teltetec.Core.Infrastructure.CoreTypes;

namespace Teltetec.Core.Domain.TasteProfile.Model
{
    /// <summary>
    /// What a user likes: genres (worked out by the cloud), artists, albums, playlists, tracks and
    /// radio, and the tracks they dislike.
    /// </summary>
    public class UserTasteProfile
    {
        /// <summary>Genres of the liked artists, strongest first.</summary>
        [JsonProperty("affinity_genres")]
        public List<AffinityGenre> AffinityGenres { get; set; } = new List<AffinityGenre>();

        /// <summary>Liked artists.</summary>
        [JsonProperty("liked_artists")]
        public List<Artist> LikedArtists { get; set; } = new List<Artist>();

        /// <summary>Liked albums.</summary>
        [JsonProperty("liked_albums")]
        public List<Playlist> LikedAlbums { get; set; } = new List<Playlist>();

        /// <summary>Liked playlists.</summary>
        [JsonProperty("liked_playlists")]
        public List<Playlist> LikedPlaylists { get; set; } = new List<Playlist>();

        /// <summary>Liked tracks.</summary>
        [JsonProperty("liked_tracks")]
        public List<Track> LikedTracks { get; set; } = new List<Track>();

        /// <summary>Liked radio stations.</summary>
        [JsonProperty("liked_radio")]
        public List<RadioStationGroup> LikedRadio { get; set; } = new List<RadioStationGroup>();

        /// <summary>Disliked tracks.</summary>
        [JsonProperty("disliked_tracks")]
        public List<Track> DislikedTracks { get; set; } = new List<Track>();

        /// <summary>When this copy was received from the cloud.</summary>
        [JsonProperty("retrieved_at")]
        public DateTimeOffset? RetrievedAt { get; set; }

        /// <summary>
        /// Applies a like, unlike or dislike made on this device, so the profile shows it before the
        /// cloud has it.
        /// </summary>
        internal void Apply(LocalChange change)
        {
            var content = change.Content;
            Forget(content, change.Kind == LocalChangeKind.Dislike);
            if (change.Kind == LocalChangeKind.Unlike)
            {
                return;
            }

            if (change.Kind == LocalChangeKind.Dislike)
            {
                DislikedTracks = Add(DislikedTracks, AsTrack(content));
                return;
            }

            var service = content as ServiceContent;
            var type = service?.Type?.ToLowerInvariant();
            if (content is Artist || type == "artist")
            {
                LikedArtists = Add(LikedArtists, content as Artist ?? new Artist { Id = content.Id, Name = content.Name, ImageUrl = content.ImageUrl });
            }
            else if (content is RadioStationGroup radio)
            {
                LikedRadio = Add(LikedRadio, radio);
            }
            else if (content is Playlist || type == "album" || type == "playlist")
            {
                var playlist = content as Playlist ?? Copy<Playlist>(service);
                if (type == "album")
                {
                    LikedAlbums = Add(LikedAlbums, playlist);
                }
                else
                {
                    LikedPlaylists = Add(LikedPlaylists, playlist);
                }
            }
            else
            {
                LikedTracks = Add(LikedTracks, AsTrack(content));
            }
        }

        /// <summary>True when <paramref name="list"/> holds <paramref name="content"/> (same id, and same service when both have one).</summary>
        internal static bool Holds<T>(IEnumerable<T> list, Content content) where T : Content =>
            list?.Any(x => Same(x, content)) ?? false;

        private void Forget(Content content, bool likesOnly)
        {
            Remove(LikedArtists, content);
            Remove(LikedAlbums, content);
            Remove(LikedPlaylists, content);
            Remove(LikedTracks, content);
            Remove(LikedRadio, content);
            if (!likesOnly)
            {
                Remove(DislikedTracks, content);
            }
        }

        private static void Remove<T>(List<T> list, Content content) where T : Content => list?.RemoveAll(x => Same(x, content));

        private static List<T> Add<T>(List<T> list, T item) where T : Content
        {
            list = list ?? new List<T>();
            if (!Holds(list, item))
            {
                list.Insert(0, item);
            }

            return list;
        }

        private static bool Same(Content a, Content b)
        {
            if (a == null || b == null || a.Id != b.Id) return false;
            var serviceA = (a as ServiceContent)?.Service;
            var serviceB = (b as ServiceContent)?.Service;
            return serviceA == null || serviceB == null || serviceA == serviceB;
        }

        private static Track AsTrack(Content content) => content as Track ?? Copy<Track>(content as ServiceContent) ?? new Track { Id = content.Id, Name = content.Name, ImageUrl = content.ImageUrl };

        private static T Copy<T>(ServiceContent content) where T : ServiceContent, new() => content == null ? null : new T
        {
            Id = content.Id,
            Name = content.Name,
            ImageUrl = content.ImageUrl,
            Service = content.Service,
            Type = content.Type
        };
    }

    /// <summary>
    /// How the user rates a track.
    /// </summary>
    public enum TrackProfileStatus
    {
        /// <summary>Neither liked nor disliked.</summary>
        None,
        /// <summary>Liked.</summary>
        Like,
        /// <summary>Disliked.</summary>
        Dislike
    }

    /// <summary>
    /// An item as the taste-profile requests name it: id, kind and service.
    /// </summary>
    public class TasteProfileItem : MvxNotifyPropertyChanged
    {
        /// <summary>Id of the artist or content.</summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>Kind: "artist", "album", "playlist", "track", "radio", ...</summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>Service of the content; null for artists.</summary>
        [JsonProperty("service")]
        public string Service { get; set; }
    }

    /// <summary>
    /// An item offered for the taste profile (a suggested artist), with its name, picture and
    /// whether the user picked it.
    /// </summary>
    public class ProfileCategoryItem : TasteProfileItem
    {
        private bool? _isSelected;

        /// <summary>Display name.</summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>Picture.</summary>
        [JsonProperty("image_url")]
        public Thumbnails ImageUrl { get; set; }

        /// <summary>True when picked; null or false when not.</summary>
        [JsonProperty("is_selected")]
        public bool? IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        /// <summary>The item for an artist.</summary>
        public static ProfileCategoryItem FromArtist(Artist artist) => new ProfileCategoryItem
        {
            Id = artist.Id,
            Name = artist.Name,
            ImageUrl = artist.ImageUrl,
            Type = "artist"
        };

        /// <summary>The item for a piece of service content.</summary>
        public static ProfileCategoryItem FromServiceContent(ServiceContent content) => new ProfileCategoryItem
        {
            Id = content.Id,
            Name = content.Name,
            ImageUrl = content.ImageUrl,
            Type = content.Type ?? KindOf(content),
            Service = content.Service
        };

        private static string KindOf(ServiceContent content) =>
            content is Track ? "track" : content is RadioStationGroup ? "radio" : content is Playlist ? "playlist" : null;
    }

    /// <summary>
    /// A genre the user can pick to get artist suggestions. Two categories are equal when their ids are.
    /// </summary>
    public class ProfileCategory : MvxNotifyPropertyChanged
    {
        private bool _isSelected;
        private bool _isPopular;

        /// <summary>Genre id.</summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>Display name.</summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>True when shown as a large (popular) bubble.</summary>
        [JsonProperty("is_popular")]
        public bool IsPopular
        {
            get { return _isPopular; }
            set { SetProperty(ref _isPopular, value); }
        }

        /// <summary>True when picked.</summary>
        [JsonProperty("is_selected")]
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        /// <inheritdoc />
        public override bool Equals(object obj) => obj is ProfileCategory other && other.Id == Id;

        /// <inheritdoc />
        public override int GetHashCode() => Id?.GetHashCode() ?? 0;
    }
}
