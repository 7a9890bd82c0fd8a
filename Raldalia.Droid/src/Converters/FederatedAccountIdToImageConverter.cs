/*
 * Maps a federated sign-in provider id to its bordered logo drawable. Matching is exact and
 * case-sensitive, so "Google" or null returns 0, meaning no image.
 */
using MvvmCross.Platform.Converters;
using System;
using System.Globalization;

namespace Raldalia.Droid.Converters
{
    public class FederatedAccountIdToImageConverter : MvxValueConverter<string, int>
    {
        protected override int Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case "facebook":
                    return Resource.Drawable.icon_filter_facebook_border;
                
                case "google":
                    return Resource.Drawable.icon_filter_google_border;

				default:
					return 0;
            }
        }
    }
}
