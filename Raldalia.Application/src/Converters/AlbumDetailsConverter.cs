/*
 * Builds an album subtitle for a playlist from its track count and release year: with 12 tracks
 * and a 2015 release it formats details_artist_album_trackcount with 12 and 2015, with tracks but
 * no date it uses the no-date string, and with no tracks it gives just the year. Anything that is
 * not a Playlist, null included, yields null.
 */
using System;
using System.Globalization;
using Teltetec.Core.Infrastructure.CoreTypes;
using MvvmCross.Platform.Converters;
using Raldalia.Core.Domain.Strings;

namespace Raldalia.Application.Converters
{
    public class AlbumDetailsConverter : MvxValueConverter<ServiceContent, string>
    {
        protected override string Convert(ServiceContent value, Type targetType, object parameter, CultureInfo culture)
        {
            string subtitle = null;
            if (value is Playlist)
            {      
                
                var playlist = (Playlist) value;
                if (playlist.TrackCount > 0)
                {
                    if (playlist.ReleaseDate != null)
                        return string.Format(Translation.details_artist_album_trackcount, playlist.TrackCount, playlist.ReleaseDate.Value.Year);
                }
                
                if (playlist.TrackCount > 0)
                    return string.Format(Translation.details_artist_album_trackcount_nodate, playlist.TrackCount);
                if (playlist.ReleaseDate != null)
                    return playlist.ReleaseDate.Value.Year.ToString();
                
            }
            return subtitle;
            
        }
    }
}
