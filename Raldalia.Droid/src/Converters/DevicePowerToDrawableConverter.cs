/*
 * Maps a battery percentage to one of five icons in 20-point bands, with inclusive lower bounds.
 */
using System;
using MvvmCross.Platform.Converters;
using Android.Graphics;
using Android.Content;
using System.Globalization;

namespace Raldalia.Droid.Converters
{
	public class DevicePowerToDrawableConverter :
		MvxValueConverter<int, int>
	{
		protected override int Convert(int value, Type targetType, object parameter, CultureInfo culture)
		{
			// Example: 79 gives ic_battery_75 and 80 gives ic_battery_100. Values above 100 also
			// give the full icon, and negative values give the empty one.
			if (value >= 80)
			{
				return Resource.Drawable.ic_battery_100;
			}
			else if (value >= 60)
			{
				return Resource.Drawable.ic_battery_75;
			}
			else if (value >= 40)
			{
				return Resource.Drawable.ic_battery_50;
			}
			else if (value >= 20)
			{
				return Resource.Drawable.ic_battery_25;
			}
			else
			{
				return Resource.Drawable.ic_battery_0;
			}
		}
	}
}
