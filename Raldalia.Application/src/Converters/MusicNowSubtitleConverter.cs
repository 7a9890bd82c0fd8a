/*
 * Maps a section key string to translated subtitle text for display.
 */
using System;
using MvvmCross.Platform.Converters;
using System.Globalization;

namespace Raldalia.Application.Converters
{
    public class MusicNowSubtitleConverter : MvxValueConverter<string,string>
    {

        protected override string Convert(string value, Type targetType, 
                                          object parameter, CultureInfo culture)
        {
            // Matching is exact and case-sensitive. Only "favourites" and "discovery" get their
            // own text. Any other value, including "Favourites" or null, falls to the details
            // playme subtitle.
            switch (value)
            {
                case("favourites"):
                    return Raldalia.Core.Domain.Strings.Translation.music_now_favourites;
                case("discovery"):
                    return Raldalia.Core.Domain.Strings.Translation.music_now_discovery;
                default:
                    return Raldalia.Core.Domain.Strings.Translation.details_playme_subtitle;
            }
        }

    }
}
