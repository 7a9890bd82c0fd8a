/*
 * Maps a Wi-Fi signal state to a bar icon, from four bars for Excellent down to one bar for Weak.
 */
using MvvmCross.Platform.Converters;
using System;
using Teltetec.Core.Domain.DeltaModule.Model;
using System.Globalization;

namespace Raldalia.Droid.Converters
{
	public class WifiStrengthToDrawableConverter :
		MvxValueConverter<WifiSignalState, int>
	{
		protected override int Convert(WifiSignalState value, Type targetType, object parameter, CultureInfo culture)
		{
			switch (value)
			{
				case WifiSignalState.Excellent: return Resource.Drawable.ic_wifi_4;
				case WifiSignalState.Good: return Resource.Drawable.ic_wifi_3;
				case WifiSignalState.OK: return Resource.Drawable.ic_wifi_2;
				case WifiSignalState.Weak: return Resource.Drawable.ic_wifi_1;
				// Any other state value gets the zero-bar icon.
				default: return Resource.Drawable.ic_wifi_0;
			}
		}
	}
}
