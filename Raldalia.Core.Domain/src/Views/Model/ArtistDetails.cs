/*
 * Builds an ArtistDetails from artist view JSON by walking its "results" array in order and
 * turning each entry into a content group titled from the Translation strings. Entries of type
 * "artist" become a biography group holding one deserialized Artist. Other entries go through
 * ContentGroup.Parse, with GetNameForType choosing a title from the parsed group type. Entries
 * that fail to parse are logged and dropped, and PopulateGroups runs once after all groups are
 * added.
 */
using System.Diagnostics;
using System;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

using Teltetec.Core.Domain.SearchBrowse.Model;
using Raldalia.Core.Domain.Strings;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Logging;
using Newtonsoft.Json;


namespace Raldalia.Core.Domain.Views.Model
{
    public class ArtistDetails : ContentGroupHolder
    {
        public static ArtistDetails Parse(string json)
        {
            bool hadSonglist = false;
            bool hadAlbumlist = false;
            ArtistDetails artistDetails = new ArtistDetails();

            JObject root = JObject.Parse(json);
            JArray results = root.Value<JArray>("results");
            foreach (JToken result in results)
            {

                ContentGroup contentGroup = null;
                string type = result.Value<string>("type");
                // Unlike the other types, this branch is outside the try, so an artist entry that
                // fails to deserialize ends the whole parse.
                if (type == "artist")
                {
                    contentGroup = new ContentGroup { GroupName = Translation.details_artist_biography };
                    contentGroup.Artists = new List<Artist> {
                        JsonConvert.DeserializeObject<Artist>(result.ToString())
                    };
                }
                else
                {
                    // Dont list the same songlist twice
                    if (type == "songlist")
                    {
                        // Only the first songlist and the first albumlist are kept; the flag is
                        // set before parsing, so if that first entry fails, later ones are still
                        // skipped.
                        if (hadSonglist)
                        {
                            continue;
                        }
                        hadSonglist = true;
                    }
                    if (type == "albumlist")
                    {
                        if (hadAlbumlist)
                        {
                            continue;
                        }
                        hadAlbumlist = true;
                    }

                    try
                    {

                        contentGroup = ContentGroup.Parse(result.ToString(), type,
                            (cg) => GetNameForType(cg, type));
                    }
                    catch
                    {
                        // The group stays null here and is not added.
                        Logger.Debug(
                            string.Format("Failed to parse content group for ArtistDetails: {0}", result?.ToString()));
                    }
                }

                if (contentGroup != null)
                {
                    artistDetails.Content.Add(contentGroup);
                }
            }
            artistDetails.PopulateGroups();
            return artistDetails;
        }

        private static string GetNameForType(ContentGroup contentGroup, string type)
        {
            switch (contentGroup.GroupType)
            {
                case ItemResultType.RelatedArtist:
                    return Translation.details_artist_relatedartists;
                case ItemResultType.Playlist:
                    // Both list types come back as Playlist groups, so the raw type picks the
                    // title: "albumlist" gets the albums title, any other type gets the playlists
                    // title.
                    return type == "albumlist"
                       ? Translation.details_artist_albums
                       : Translation.details_artist_playlists;
                case ItemResultType.Song:
                    return Translation.details_artist_songs;
                default:
                    return String.Empty;
            }
        }
    }
}
