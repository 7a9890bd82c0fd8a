/*
 * Picks the equaliser preset icon from the setting's ID, using the "w" drawable variant when the
 * setting is selected.
 */
using System;
using MvvmCross.Platform.Converters;
using Android.Graphics;
using Android.Content;
using Raldalia.Core.Domain.Strings;
using Raldalia.Application.ViewModels.SoundSettings;
using System.Globalization;

namespace Raldalia.Droid.Converters
{
	public class SoundSettingEQIconConverter :
		MvxValueConverter<EQSoundSetting, int>
	{
		protected override int Convert(EQSoundSetting value, Type targetType, object parameter, CultureInfo culture)
		{
			// IDs map "0" to eq3, "1" to eq1 and "2" to eq2. An unknown ID always gets the
			// unselected eq3 icon, whatever its Selected state.
			switch (value.ID)
			{
				case "0":
					return value.Selected ? Resource.Drawable.settings_eq3w : Resource.Drawable.settings_eq3;

				case "1":
					return value.Selected ? Resource.Drawable.settings_eq1w : Resource.Drawable.settings_eq1;

				case "2":
					return value.Selected ? Resource.Drawable.settings_eq2w : Resource.Drawable.settings_eq2;

				default:
					return Resource.Drawable.settings_eq3;
			}
		}
	}
}
