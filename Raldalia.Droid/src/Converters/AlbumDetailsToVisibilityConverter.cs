/*
 * Returns a ViewStates name as a string. It gives "Visible" for a Playlist with a nonzero track
 * count or a release date other than DateTime.MinValue, and "Gone" for everything else, including
 * null or other content.
 */
using MvvmCross.Platform.Converters;
using Teltetec.Core.Infrastructure.CoreTypes;
using System;
using Android.Views;
using System.Globalization;

namespace Raldalia.Droid.Converters
{
	public class AlbumDetailsToVisibilityConverter
		: MvxValueConverter<ServiceContent, string> 
	{
		protected override string Convert(ServiceContent value, Type targetType, object parameter, CultureInfo culture)
		{
			if(value is Playlist playlist && 
			   (playlist.TrackCount != 0 ||
			   playlist.ReleaseDate != DateTime.MinValue))
			{
				return ViewStates.Visible.ToString();
			}

			return ViewStates.Gone.ToString();
		}
	}
}
