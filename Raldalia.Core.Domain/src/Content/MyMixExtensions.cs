/*
 * Builds a localized description of a mix from its mode, using translated format strings. When the
 * mix has at least one genre, the first genre's name fills the format. Otherwise, or when the mode
 * matches none of the genre cases, the playme heading takes the genre's place.
 */
using System.Linq;
using Teltetec.Core.Domain.SearchBrowse.Model;
using Teltetec.Core.Infrastructure.CoreTypes;
using Newtonsoft.Json;

namespace Raldalia.Core.Domain.Content
{
    public static class MyMixExtensions
    {
        public static string GenerateDescription(this MyMix mix)
        {
            if (mix != null)
            {
                // A null Genres makes this comparison false, so the code falls through to the
                // generic texts below.
                if (mix.Genres?.Count() > 0)
                {
                    switch (mix?.Mode)
                    {
                        case "default":
                            return string.Format(Strings.Translation.music_now_genre_default_description, mix.Genres[0].Name);
                        case "discovery":
                            return string.Format(Strings.Translation.music_now_discovery_description, mix.Genres[0].Name, Strings.Translation.music_now_discovery);
                        case "favourites":
                            // Favourites passes the first genre's name twice: once as written and
                            // once lowercased.
                            return string.Format(Strings.Translation.music_now_genre_favourites_description, mix.Genres[0].Name, Strings.Translation.music_now_favourites, mix.Genres[0].Name.ToLower());
                    }
                }

                // Reached when there are no genres. The playme heading fills the name slot instead
                // of a genre.
                switch (mix?.Mode)
                {
                    case "default":
                        return string.Format(Strings.Translation.music_now_default_description, Strings.Translation.home_heading_playme);
                    case "discovery":
                        return string.Format(Strings.Translation.music_now_discovery_description, Strings.Translation.home_heading_playme, Strings.Translation.music_now_discovery);
                    case "favourites":
                        return string.Format(Strings.Translation.music_now_favourites_description, Strings.Translation.home_heading_playme, Strings.Translation.music_now_favourites);
                }
            }

            // A null mix, or a mode outside the three known values, gives an empty string.
            return string.Empty;
        }
    }
}
