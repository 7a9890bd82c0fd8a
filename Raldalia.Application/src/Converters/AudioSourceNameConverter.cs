/*
 * Gives MvvmCross bindings a display label for an audio source by switching on the value and
 * returning a Translation string for each recognised source; only the source-to-view direction is
 * defined here.
 */
using System;
using System.Globalization;
using Teltetec.Core.Domain.DeltaModule.Model.SettingStates;
using Teltetec.Core.Infrastructure.Logging;
using MvvmCross.Platform.Converters;
using Raldalia.Core.Domain.Strings;

namespace Raldalia.Application.Converters
{
    /// <summary>
    /// Maps known inputs to translated names. Any other value falls back to the enum name, which is
    /// not translated.
    /// </summary>
    public class AudioSourceNameConverter : MvxValueConverter<RaldaliaAudioSource, string>
    {
        /// <summary>
        /// The parameter and culture arguments are ignored, so the label depends only on the value
        /// and the Translation strings.
        /// </summary>
        protected override string Convert(RaldaliaAudioSource value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case RaldaliaAudioSource.Aux:
                    return Translation.audio_source_aux;
                case RaldaliaAudioSource.Bluetooth:
                    return Translation.audio_source_bluetooth;
                case RaldaliaAudioSource.Optical:
                    return Translation.audio_source_optical;
                case RaldaliaAudioSource.HDMI:
                    return Translation.audio_source_hdmi;
                case RaldaliaAudioSource.USB:
                    return Translation.audio_source_usb;
                // This also covers integers cast to the enum that match no named member: ToString
                // then gives the number as text, so 7 shows as "7".
                default:
                    return value.ToString();
            }
        }
    }
}
