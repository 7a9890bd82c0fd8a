/*
 * Shows the selected or unselected checkbox drawable according to the sound setting's boolean
 * Value.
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
	public class SoundSettingIconConverter :
		MvxValueConverter<SoundSetting, int>
	{
		protected override int Convert(SoundSetting value, Type targetType, object parameter, CultureInfo culture)
		{
			return value.Value
				? Resource.Drawable.settings_checkbox_selected
				: Resource.Drawable.settings_checkbox_unselected;
		}
	}
}
