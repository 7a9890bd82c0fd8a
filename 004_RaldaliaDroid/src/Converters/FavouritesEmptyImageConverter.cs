using MvvmCross.Platform.Converters;
using System;
using System.Globalization;

namespace Raldalia.Droid.Converters
{
    /// <summary>
    /// Picks the empty-state image for a favourites category.
    /// </summary>
    public class FavouritesEmptyImageConverter :
        MvxValueConverter<CategoryType, int>
    {
        protected override int Convert(CategoryType value, Type targetType, object parameter, CultureInfo culture)
        {
            int imageResourceId;
            switch (value)
            {
                case CategoryType.Album:
                    imageResourceId = Resource.Drawable.fav_empty_album;
                    break;
                case CategoryType.Artist:
                    imageResourceId = Resource.Drawable.fav_empty_artist;
                    break;
                case CategoryType.Genre:
                    imageResourceId = Resource.Drawable.fav_empty_genre;
                    break;
                case CategoryType.Playlist:
                    imageResourceId = Resource.Drawable.fav_empty_playlist;
                    break;
                case CategoryType.RadioChannel:
                    imageResourceId = Resource.Drawable.fav_empty_radiochannel;
                    break;
                case CategoryType.Track:
                    imageResourceId = Resource.Drawable.fav_empty_track;
                    break;
                // Categories without their own image get the default empty image.
                default:
                    imageResourceId = Resource.Drawable.fav_empty_default;
                    break;
            }

            return imageResourceId;
        }
    }
}
