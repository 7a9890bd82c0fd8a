/*
 * Maps an audio source to its input icon drawable id, accepting either the enum itself or a
 * RaldaliaAudioSourceInfo; any other value is treated as Unknown. Unknown and unmapped sources
 * give 0, which BackgroundDrawableBinding reads as "no background". Conversion is one way, and
 * ConvertBack returns null.
 */
using System;
using MvvmCross.Platform.Converters;
using MvvmCross.Binding;
using Teltetec.Core.Domain.DeltaModule.Model.SettingStates;

namespace Raldalia.Droid.Converters
{
	public class AudioSourceIconConverter : IMvxValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			RaldaliaAudioSource audioSource = RaldaliaAudioSource.Unknown;

			if (value is RaldaliaAudioSource)
				audioSource = (RaldaliaAudioSource)value;

			if (value is RaldaliaAudioSourceInfo)
				audioSource = ((RaldaliaAudioSourceInfo)value).Source;
            
			switch (audioSource)
			{ 
				case RaldaliaAudioSource.Aux:
					return Resource.Drawable.ic_input_analogue;

				case RaldaliaAudioSource.Optical:
					return Resource.Drawable.ic_input_digitall;

				case RaldaliaAudioSource.USB:
					return Resource.Drawable.ic_input_usb;

				case RaldaliaAudioSource.HDMI:
					return Resource.Drawable.ic_input_hdmi;

                default:
					return 0;			
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}
	}
}
