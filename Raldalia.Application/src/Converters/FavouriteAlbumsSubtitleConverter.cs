/*
 * Builds the subtitle for a favourite album: for a Playlist, the artist and release year joined by
 * a dash, such as "Artist - 2019", or just the artist when no date is set; any other value, null
 * included, gives null.
 */
using System;
using System.Globalization;
using Teltetec.Core.Infrastructure.CoreTypes;
using MvvmCross.Platform.Converters;
using Raldalia.Core.Domain.Strings;

namespace Raldalia.Application.Converters
{
    public class FavouriteAlbumsSubtitleConverter : MvxValueConverter<ServiceContent, string>
    {
        protected override string Convert(ServiceContent value, Type targetType, object parameter, CultureInfo culture)
        {
            string subtitle = null;
            if (value is Playlist)
            {
                var playlist = (Playlist)value;
                if (playlist.ReleaseDate != null)
                        return string.Format("{0} - {1}", playlist.ArtistName, playlist.ReleaseDate.Value.Year);
                return playlist.ArtistName;
            }
            return subtitle;
            
        }
    }
}
