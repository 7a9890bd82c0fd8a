/*
 * Converts a content group into the drawable id for its cluster image by switching on its
 * ImageType. Each case sets one local, which the method returns at the end.
 */
using System;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V4.Content.Res;
using Raldalia.Application.ViewModels.Details;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using System.Globalization;

namespace Raldalia.Droid.Converters
{
    /// <summary>
    /// Picks a cluster image from the group's image type.
    /// </summary>
    public class MusicNowClusterDrawableConverter : MvxValueConverter<PlayMeDescriptionContentGroup, int>
    {
        protected override int Convert(PlayMeDescriptionContentGroup value, Type targetType, object parameter, CultureInfo culture)
		{
			int drawableId;

			// A null group throws here, as ImageType is read without a check.
			switch (value.ImageType)
			{
				// Full shares community_cinema with the default branch, so an unrecognised
				// ImageType looks the same as Full on screen.
				case PlayMeClusterImageType.Full:
					drawableId = Resource.Drawable.community_cinema;
					break;

				case PlayMeClusterImageType.Discovery:
					drawableId = Resource.Drawable.community_entertainment;
					break;

				case PlayMeClusterImageType.Favourites:
					drawableId = Resource.Drawable.community_gaming;
					break;

				case PlayMeClusterImageType.GenreDiscovery:
					drawableId = Resource.Drawable.community_unroll;
					break;

				// For example, a group whose ImageType is Genre gets community_music. The drawable
				// names do not follow the type names.
				case PlayMeClusterImageType.Genre:
					drawableId = Resource.Drawable.community_music;
					break;

				case PlayMeClusterImageType.GenreFavourites:
					drawableId = Resource.Drawable.community_sport;
					break;

				default:
					// Unknown types reuse the cinema image.
					drawableId = Resource.Drawable.community_cinema;
					break;
			}

		    return drawableId;
		}
	}
}
