/*
 * Formats a country and dialing-code pair for display by passing its key and then its value to the
 * translated signup phone country code format string.
 */
using System;
using System.Collections.Generic;
using MvvmCross.Platform.Converters;
using System.Globalization;

namespace Raldalia.Application.Converters
{
    public class CountryDialingCodePairToStringConverter : MvxValueConverter<KeyValuePair<string, string>, string>
    {
        protected override string Convert(KeyValuePair<string, string> value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Format(Core.Domain.Strings.Translation.signup_phone_country_code_format, value.Key, value.Value);
        }
    }
}
