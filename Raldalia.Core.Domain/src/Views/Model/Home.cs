/*
 * Parse turns the API's home JSON into the screen's content groups. Each entry in "results" is
 * handed to ContentGroup.Parse along with a callback that picks its heading through
 * GetNameForType. After the loop, a fixed browse group is appended, one artist image is copied
 * onto the first taste mix, and PopulateGroups runs once on the finished list.
 */
using System.Linq;
using Teltetec.Core.Domain.SearchBrowse.Model;
using Teltetec.Core.Infrastructure.CoreTypes;
using Newtonsoft.Json.Linq;
using Raldalia.Core.Domain.Strings;
using System;

namespace Raldalia.Core.Domain.Views.Model
{
    /// <summary>
    /// Home screen content groups read from the API's "results" array, followed by a fixed browse
    /// group.
    /// </summary>
    public class Home : ContentGroupHolder
    {
        public static Home Parse(string json)
        {
            Home home = new Home();

            var obj = JObject.Parse(json);
            var hasProfile = true;
            var firstOne = true;

            // Entries are added in array order. Entries for which ContentGroup.Parse returns null
            // are skipped and do not use up the first-group check below.
            foreach (var item in obj.Value<JArray>("results"))
            {
                var type = item.Value<string>("type");

                // The closure reads hasProfile at call time, so groups parsed after the first see
                // the value set by the first group.
                Func<ContentGroup, string> getName = cg =>
                {
                    return GetNameForType(cg, hasProfile);
                };

                ContentGroup contentGroup = ContentGroup.Parse(item.ToString(), type, getName);

                if (contentGroup != null)
                {
                    home.Content.Add(contentGroup);

                    if (firstOne)
                    {
                        // Only the first group decides whether a profile exists: no MyMixes there
                        // means the no-profile headings are used.
                        if (contentGroup.MyMixes == null)
                        {
                            hasProfile = false;
                        }

                        firstOne = false;
                    }
                }
            }

            // The browse group is added even when "results" yields no groups, and it comes after
            // every parsed group. It holds one radio entry.
            home.Content.Add(new ContentGroup()
            {
                GroupName = Translation.home_heading_browse,
                GroupType = ItemResultType.BROWSE,
                BrowsableGroups = new System.Collections.Generic.List<BrowsableGroup>()
                {
                    new BrowsableGroup(ItemResultType.RADIO,Translation.home_browse_radio),
                }
            });

            var rand = new Random();

            // Grab any image for the taste variants
            var artist = home.Content
                .FirstOrDefault(c => c.Artists != null)?.Artists?
                .Where(a => a?.ImageUrl != null)
                .OrderBy(c => rand.NextDouble())
                .FirstOrDefault();

            // Only the first TASTES group is changed, and only its first mix gets the image.
            // Nothing happens if there are no mixes or no artist was found.
            var tastesGroup = home.Content
                .FirstOrDefault(c => c.GroupType == ItemResultType.TASTES);
            if (tastesGroup != null)
            {
                if (tastesGroup.MyMixes?.Count > 0 && artist != null)
                {
                    tastesGroup.MyMixes[0].ImageUrl = artist.ImageUrl;
                }
            }

            // Runs last, so it sees every parsed group, the browse group and the copied image.
            home.PopulateGroups();
            return home;
        }

        /// <summary>
        /// Only ARTISTS and RADIO headings depend on hasProfile. PLAYLISTS puts a non-empty group
        /// Name into the service heading format and otherwise uses the generic heading. Any other
        /// type gets an empty string.
        /// </summary>
        static string GetNameForType(ContentGroup contentGroup, bool hasProfile)
        {
            switch (contentGroup.GroupType)
            {
                case ItemResultType.ARTISTS:
                    if (!hasProfile)
                    {
                        return Translation.home_heading_artists_noprofile;
                    }

                    return Translation.home_heading_artists;
                case ItemResultType.RADIO:
                    if (!hasProfile)
                    {
                        return Translation.home_heading_radio_noprofile;
                    }

                    return Translation.home_heading_recommendedradio;

                case ItemResultType.PLAYLISTS:
                    if (!string.IsNullOrEmpty(contentGroup.Name))
                    {
                        return
                            string.Format(Translation.home_heading_serviceplaylists,
                                    contentGroup.Name);
                    }

                    return Translation.home_heading_playlists;

                case ItemResultType.TASTES:
                    return Translation.home_heading_playme;

                default:
                    return string.Empty;
            }
        }
    }
}
