/*
 * Builds the subtitle for a favourite playlist, using the binding parameter as extra text. A
 * Playlist with tracks formats details_artist_album_trackcount with the count and the parameter;
 * with no tracks it returns the parameter as a string, or an empty string when there is none.
 * Other values, null included, give null.
 */
using System;
using System.Globalization;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Logging;
using MvvmCross.Platform.Converters;
using Raldalia.Core.Domain.Strings;

namespace Raldalia.Application.Converters
{
    public class FavouritePlaylistsSubtitleConverter : MvxValueConverter<ServiceContent, string>
    {
        protected override string Convert(ServiceContent value, Type targetType, object parameter, CultureInfo culture)
        {
            string subtitle = null;
            if (value is Playlist)
            {
                var playlist = (Playlist)value;
                if (playlist.TrackCount > 0)
                    return string.Format(Translation.details_artist_album_trackcount, playlist.TrackCount, parameter);
                if(parameter != null)
                    return parameter.ToString();
                return string.Empty;
            }
            return subtitle;
            
        }
    }
}
