/*
 * Picks a drawable for a device model. The parameter sets three flags: a bool sets only the icon
 * flag, while a string sets icon, white and transparent by case-sensitive substring match, so
 * "icon transparent" sets two of them. Without the icon flag, every model returns its plain
 * product graphic and the other flags are ignored.
 */
using System;
using MvvmCross.Platform.Converters;
using Android.Graphics;
using Android.Content;
using System.Linq;
using Teltetec.Core.Domain.DeltaModule.Model;
using System.Globalization;

namespace Raldalia.Droid.Converters
{
	public class DeviceImageConverter :
		MvxValueConverter<AudioDeviceImage, int>
	{
		protected override int Convert(AudioDeviceImage value, Type targetType, object parameter, CultureInfo culture)
		{
			bool isIcon = false;
			bool isWhite = false;
			bool isTransparentBackground = false;

			if (parameter is bool)
			{
				isIcon = (bool)parameter;
			}
			else if (parameter is string)
			{
				var param = ((string)parameter);
				isIcon = param.Contains("icon");
				isWhite = param.Contains("white");
				isTransparentBackground = param.Contains("transparent");
			}

			// When the icon flag is set, white takes precedence over transparent, and with neither
			// set the "on" icon is used. Example: RaldaliaMusic5 with "icon transparent" gives
			// product_soundbase_silver_transparent, and with "icon white transparent" it gives
			// product_soundbase_silver_on.
			switch (value)
			{
				case AudioDeviceImage.RaldaliaMusic1:
					// RaldaliaMusic1 has no white variant, so the white flag is ignored for this
					// model.
					return isIcon
						? isTransparentBackground
							? Resource.Drawable.product_soundbar_graphic_transparent
							: Resource.Drawable.soundbars_soundbar_on
						: Resource.Drawable.product_soundbar_graphic;
				case AudioDeviceImage.RaldaliaMusic3:
					return isIcon
						? isWhite
							? Resource.Drawable.product_soundbase_black_on
							: isTransparentBackground
								? Resource.Drawable.product_soundbase_black_transparent
								: Resource.Drawable.soundbases_soundbase_black_on
						: Resource.Drawable.product_soundbase_black;
				case AudioDeviceImage.RaldaliaMusic5:
					return isIcon
						? isWhite
							? Resource.Drawable.product_soundbase_silver_on
							: isTransparentBackground
								? Resource.Drawable.product_soundbase_silver_transparent
								: Resource.Drawable.soundbases_soundbase_silver_on
						: Resource.Drawable.product_soundbase_silver;
				case AudioDeviceImage.RaldaliaMusic7:
					return isIcon
						? isWhite
							? Resource.Drawable.product_soundbase_white_on
							: isTransparentBackground
								? Resource.Drawable.product_soundbase_white_transparent
								: Resource.Drawable.soundbases_soundbase_white_on
						: Resource.Drawable.product_soundbase_white;
				case AudioDeviceImage.EvraniaZipp:
					return isIcon
						? isWhite
							? Resource.Drawable.product_soundbook_on
							: isTransparentBackground
								? Resource.Drawable.product_soundbook_transparent
								: Resource.Drawable.soundbooks_soundbook_on
						: Resource.Drawable.product_soundbook;
				// Models not listed here, including any enum values added later, fall back to the
				// generic speaker images, using the same flag rules.
				default:
					return isIcon
						? isWhite
							? Resource.Drawable.product_speaker_graphic_on
							: isTransparentBackground
								? Resource.Drawable.product_speaker_graphic_transparent
								: Resource.Drawable.speakers_speaker_on
						: Resource.Drawable.product_speaker_graphic;
			}
		}
	}
}
