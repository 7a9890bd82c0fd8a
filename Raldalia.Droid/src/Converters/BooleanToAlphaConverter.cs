/*
 * Returns full alpha for true. For false it returns 0.5, or the parameter parsed as a float (e.g.
 * "0.3"); a parameter that cannot be parsed gives 0.
 */
using MvvmCross.Platform.Converters;
using System;
using System.Globalization;

namespace Raldalia.Droid.Converters
{
	public class BooleanToAlphaConverter :
		MvxValueConverter<bool, float>
	{
		protected override float Convert(bool value, Type targetType, object parameter, CultureInfo culture)
		{
			var min = 0.5f;

			if (parameter != null)
			{
				float.TryParse(parameter.ToString(), out min);
			}

			return (!value) ? min : 1.0f;
		}
	}
}
