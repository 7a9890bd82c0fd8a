/*
 * Formats a track's artist and duration, reading Duration as seconds: 185 gives "Artist - 3:05",
 * while 3725 gives "Artist - 01:02:05" because a non-zero hour part switches to the hh:mm:ss form.
 */
using System;
using System.Globalization;
using Teltetec.Core.Infrastructure.CoreTypes;
using MvvmCross.Platform.Converters;

namespace Raldalia.Application.Converters
{
    public class TrackToAlbumSubtitleConverter : MvxValueConverter<Track, string>
    {
        protected override string Convert(Track value, Type targetType, object parameter, CultureInfo culture)
        {
            var ts = TimeSpan.FromSeconds(value.Duration);
            var duration = ts.Hours > 0 ? ts.ToString(@"hh\:mm\:ss") : ts.ToString(@"%m\:ss");

            return string.Format("{0} - {1}", value.ArtistName, duration);
        }
    }
}
