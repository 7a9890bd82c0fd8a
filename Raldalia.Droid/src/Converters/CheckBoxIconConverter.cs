/*
 * Chooses the tick icon drawable for true and the default selection icon for false.
 */
using MvvmCross.Platform.Converters;
using System;
using System.Globalization;

namespace Raldalia.Droid.Converters
{
	public class CheckBoxIconConverter : MvxValueConverter<bool, int>
	{
		protected override int Convert(bool value, Type targetType, object parameter, CultureInfo culture)
		{
			return value ? Resource.Drawable.icon_selection_tick : Resource.Drawable.icon_selection_default;
		}
	}
}
