/*
 * Maps a favourites category value to a drawable resource id, with one image for each listed
 * category. The static import of Category lets CategoryType be named without its enclosing type.
 */
using MvvmCross.Platform.Converters;
using System;
using System.Globalization;
using static Raldalia.Application.ViewModels.Favourites.Category;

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
            // Every branch, the default included, assigns this before break, which satisfies
            // definite assignment for the single return. For example, Genres yields
            // fav_empty_genre.
            int imageResourceId;
            switch (value)
            {
                case CategoryType.Albums:
                    imageResourceId = Resource.Drawable.fav_empty_album;
                    break;
                case CategoryType.Artists:
                    imageResourceId = Resource.Drawable.fav_empty_artist;
                    break;
                case CategoryType.Genres:
                    imageResourceId = Resource.Drawable.fav_empty_genre;
                    break;
                case CategoryType.Playlists:
                    imageResourceId = Resource.Drawable.fav_empty_playlist;
                    break;
                // RadioStations maps to the radiochannel image, whose name differs from the
                // category's.
                case CategoryType.RadioStations:
                    imageResourceId = Resource.Drawable.fav_empty_radiochannel;
                    break;
                case CategoryType.Tracks:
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
