/*
 * Returns the Spotify leaf icon only for the exact id "spotify". Every other value, including
 * null, gives 0, meaning no image.
 */
using System;
using System.Globalization;
using Raldalia.Core.Domain.Strings;
using MvvmCross.Platform.Converters;

namespace Raldalia.Droid.Converters
{
    public class PresetChannelTypeToImageConverter : MvxValueConverter<string, int>
    {
        protected override int Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case "spotify":
                    return Resource.Drawable.icon_spotify_leaf;

				default:
					return 0;
            }
        }
    }
}
