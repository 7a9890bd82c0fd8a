/*
 * Maps a connection flag to its translated label: true gives audio_source_connected, false gives
 * audio_source_unconnected.
 */
using System;
using System.Globalization;
using Teltetec.Core.Domain.DeltaModule.Model.SettingStates;
using MvvmCross.Platform.Converters;
using Raldalia.Core.Domain.Strings;

namespace Raldalia.Application.Converters
{
    public class AudioSourceStatusConverter : MvxValueConverter<bool, string>
    {
        protected override string Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            return !value ? Translation.audio_source_unconnected : Translation.audio_source_connected;
        }
    }
}
