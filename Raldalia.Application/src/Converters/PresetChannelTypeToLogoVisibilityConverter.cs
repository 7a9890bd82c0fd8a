/*
 * Shows a preset's logo only when its channel type string is exactly "spotify". Any other value,
 * including null or a different case, collapses it.
 */
using System;
using MvvmCross.Platform.Converters;
using System.Globalization;
using MvvmCross.Platform.UI;

namespace Raldalia.Application.Converters
{
    public class PresetChannelTypeToLogoVisibilityConverter : MvxValueConverter<string,MvxVisibility>
    {

        protected override MvxVisibility Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == ("spotify"))
            {
                return MvxVisibility.Visible;
            }
            return MvxVisibility.Collapsed;
        }
    }
}
