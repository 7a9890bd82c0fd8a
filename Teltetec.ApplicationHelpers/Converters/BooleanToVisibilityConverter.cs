// Replaces the maker's missing Teltetec.ApplicationHelpers.Converters.BooleanToVisibilityConverter (named by Raldalia.Droid's
// Setup, which scans this assembly for converters).
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.UI;

namespace Teltetec.ApplicationHelpers.Converters
{
    /// <summary>Binding converter "BooleanToVisibility": true shows the view, false collapses it.</summary>
    public class BooleanToVisibilityConverter : MvxValueConverter<bool, MvxVisibility>
    {
        /// <inheritdoc/>
        protected override MvxVisibility Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            return value ? MvxVisibility.Visible : MvxVisibility.Collapsed;
        }

        /// <inheritdoc/>
        protected override bool ConvertBack(MvxVisibility value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == MvxVisibility.Visible;
        }
    }
}
