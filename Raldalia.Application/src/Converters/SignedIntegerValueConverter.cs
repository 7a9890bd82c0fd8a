/*
 * Formats a float as a whole number with an explicit sign for binding, and parses the text back to
 * a float.
 */
using System;
using MvvmCross.Platform.Converters;
using System.Globalization;

namespace Raldalia.Application.Converters
{
    public class SignedIntegerValueConverter : MvxValueConverter<float, string>
    {
        protected override string Convert(float value, Type targetType, object parameter, CultureInfo culture)
        {
            // When supplied, the binding parameter must be a boxed bool. It only matters for
            // values that round to zero.
            bool showPlusSign = true;
            if (parameter != null)
            {
                showPlusSign = (bool)parameter;
            }

            if (value < -0.5)
            {
                //For some reason an item with a -1 value is showing "-0" instead of simply "-1"...so fix that here
                return string.Format("{0:0}", value);
            }
            else if (value < 0.5)
            {
                // Values from -0.5 up to just below 0.5 round to 0 under "{0:0}", so this flag
                // decides between "+0" and the plain format.
                if (showPlusSign)
                {
                    return string.Format("+{0:0}", value);
                }
                else
                {
                    return string.Format("{0:0}", value);
                }
            }
            else
            {
                // Values of 0.5 and above always get a plus sign. For example, 2.4 shows as "+2".
                return string.Format("+{0:0}", value);
            }
        }


        protected override float ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            // The current culture is used rather than the culture argument. A leading plus parses,
            // so "+3" reads back as 3. Null or non-numeric text throws.
            return Single.Parse(value);
        }
    }
}
