// Replaces the maker's missing Teltetec.Core.Domain.SearchBrowse.Model.ContentGroup, ContentGroupHolder and
// BrowsableGroup (written from their callers in Raldalia.Application/Raldalia.Core.Domain/Raldalia.Droid: Home, ArtistDetails, HomeViewModel, the adapters).
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Teltetec.Core.Infrastructure.CoreTypes;

namespace Teltetec.Core.Domain.SearchBrowse.Model
{
    /// <summary>
    /// One titled group of content on the home or a details page. A group read from the cloud
    /// carries its items in the list for its kind (<see cref="Artists"/>, <see cref="Playlists"/>, ...).
    /// Two groups are equal when they have the same kind, headings and items (by id), so a refreshed
    /// view can tell which groups changed.
    /// </summary>
    public class ContentGroup : MvxNotifyPropertyChanged
    {
        /// <summary>Heading shown above the group.</summary>
        public string GroupName { get; set; }

        /// <summary>Kind of group: a home section while parsing, an item kind after <see cref="ContentGroupHolder.PopulateGroups"/>.</summary>
        public ItemResultType GroupType { get; set; }

        /// <summary>Name the cloud gave the group (for a playlists section, the service's name).</summary>
        public string Name { get; set; }

        /// <summary>Service the group's items come from, if one.</summary>
        public string Service { get; set; }

        /// <summary>True when there are more items than shown.</summary>
        public bool ShowSeeAllButton { get; set; }

        /// <summary>Artists (artist sections, related artists).</summary>
        public List<Artist> Artists { get; set; }

        /// <summary>Playlists or albums.</summary>
        public List<Playlist> Playlists { get; set; }

        /// <summary>Play Me mixes; null in the tastes section when the user has no profile yet.</summary>
        public List<MyMix> MyMixes { get; set; }

        /// <summary>Radio stations.</summary>
        public List<RadioStationGroup> RadioStations { get; set; }

        /// <summary>Entries leading to browsing screens.</summary>
        public List<BrowsableGroup> BrowsableGroups { get; set; }

        /// <summary>A flat list of content (listed tracks or albums, recent plays).</summary>
        public List<Content> RecentPlays { get; set; }

        /// <summary>Songs.</summary>
        public List<Track> Songs { get; set; }

        /// <summary>
        /// Reads one group of a view response, <c>{ "type": ..., "name": ..., "service": ..., "items": [ ... ] }</c>.
        /// Returns null for a type this app does not show. <paramref name="getName"/> gives the heading
        /// once the group's kind and items are known.
        /// </summary>
        public static ContentGroup Parse(string json, string type, Func<ContentGroup, string> getName)
        {
            var obj = JObject.Parse(json);
            var items = obj["items"] as JArray;
            var group = new ContentGroup
            {
                Name = obj.Value<string>("name"),
                Service = obj.Value<string>("service")
            };

            switch (type?.ToLowerInvariant())
            {
                case "artists":
                    group.GroupType = ItemResultType.ARTISTS;
                    group.Artists = ToList<Artist>(items);
                    break;
                case "playlists":
                    group.GroupType = ItemResultType.PLAYLISTS;
                    group.Playlists = ToList<Playlist>(items);
                    break;
                case "radio":
                    group.GroupType = ItemResultType.RADIO;
                    group.RadioStations = ToList<RadioStationGroup>(items);
                    break;
                case "tastes":
                    group.GroupType = ItemResultType.TASTES;
                    // No "items" means no taste profile yet, which the home shows as a prompt.
                    group.MyMixes = items == null ? null : ToList<MyMix>(items);
                    break;
                case "songlist":
                    group.GroupType = ItemResultType.Song;
                    group.Songs = ToList<Track>(items);
                    break;
                case "albumlist":
                case "playlistlist":
                    group.GroupType = ItemResultType.Playlist;
                    group.Playlists = ToList<Playlist>(items);
                    break;
                case "artistlist":
                case "relatedartists":
                    group.GroupType = ItemResultType.RelatedArtist;
                    group.Artists = ToList<Artist>(items);
                    break;
                default:
                    return null;
            }

            group.GroupName = getName?.Invoke(group);
            return group;
        }

        /// <summary>
        /// Turns a cloud section kind into the item kind the screens show, and gives album and song
        /// lists their items as a flat <see cref="RecentPlays"/> list.
        /// </summary>
        internal void Populate()
        {
            switch (GroupType)
            {
                case ItemResultType.ARTISTS:
                    GroupType = ItemResultType.Artist;
                    break;
                case ItemResultType.PLAYLISTS:
                    GroupType = ItemResultType.Playlist;
                    break;
                case ItemResultType.TASTES:
                    GroupType = ItemResultType.MyMix;
                    break;
                case ItemResultType.RADIO:
                    GroupType = ItemResultType.RadioStation;
                    break;
                case ItemResultType.BROWSE:
                    GroupType = ItemResultType.BrowsableGroup;
                    break;
                case ItemResultType.Song:
                    GroupType = ItemResultType.Track;
                    RecentPlays = Songs?.Cast<Content>().ToList();
                    break;
                case ItemResultType.Playlist:
                    if (Playlists?.Count > 0 && Playlists.All(p => p.Type == "album"))
                    {
                        GroupType = ItemResultType.Album;
                        RecentPlays = Playlists.Cast<Content>().ToList();
                    }
                    break;
            }

            if (BrowsableGroups != null)
            {
                foreach (var browsable in BrowsableGroups.Where(b => b.ItemType == ItemResultType.RADIO))
                {
                    browsable.ItemType = ItemResultType.RadioStation;
                }
            }
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            var other = obj as ContentGroup;
            if (ReferenceEquals(this, other)) return true;
            return other != null && other.GetType() == GetType()
                && GroupType == other.GroupType && GroupName == other.GroupName
                && Name == other.Name && Service == other.Service
                && SameItems(Artists, other.Artists, a => a.Id)
                && SameItems(Playlists, other.Playlists, p => p.Id)
                && SameItems(MyMixes, other.MyMixes, m => m.Id)
                && SameItems(RadioStations, other.RadioStations, r => r.Id)
                && SameItems(BrowsableGroups, other.BrowsableGroups, b => b.ItemType + "/" + b.Name)
                && SameItems(RecentPlays, other.RecentPlays, c => c.Id)
                && SameItems(Songs, other.Songs, s => s.Id);
        }

        /// <inheritdoc />
        public override int GetHashCode() => ((int)GroupType * 397) ^ (GroupName?.GetHashCode() ?? 0);

        private static bool SameItems<T>(List<T> a, List<T> b, Func<T, string> key) where T : class
        {
            if (a == null || b == null) return a == null && b == null;
            return a.Select(x => x == null ? null : key(x)).SequenceEqual(b.Select(x => x == null ? null : key(x)));
        }

        private static List<T> ToList<T>(JArray items) => items?.ToObject<List<T>>() ?? new List<T>();
    }

    /// <summary>
    /// The groups of one view (the home, an artist page), in the order the cloud sent them.
    /// </summary>
    public class ContentGroupHolder
    {
        /// <summary>The groups.</summary>
        public List<ContentGroup> Content { get; set; } = new List<ContentGroup>();

        /// <summary>
        /// Called once every group is in: turns each group's cloud section kind into the item kind
        /// the screens switch on (ARTISTS to Artist, PLAYLISTS to Playlist, TASTES to MyMix, RADIO to
        /// RadioStation, BROWSE to BrowsableGroup, song lists to Track, album lists to Album).
        /// </summary>
        public void PopulateGroups()
        {
            foreach (var group in Content.Where(g => g != null))
            {
                group.Populate();
            }
        }
    }

    /// <summary>
    /// An entry that leads to a browsing screen (for example radio).
    /// </summary>
    public class BrowsableGroup
    {
        [JsonConstructor]
        private BrowsableGroup()
        {
        }

        /// <summary>Creates an entry for content of <paramref name="itemType"/> titled <paramref name="name"/>.</summary>
        public BrowsableGroup(ItemResultType itemType, string name)
        {
            ItemType = itemType;
            Name = name;
        }

        /// <summary>Kind of content the entry browses.</summary>
        public ItemResultType ItemType { get; set; }

        /// <summary>Title.</summary>
        public string Name { get; set; }
    }
}
