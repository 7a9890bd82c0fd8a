/*
 * Picks the heading for a mix: the name of its first genre when it has any, otherwise the
 * translated home_heading_playme. A null mix or a null genre list also falls back to that heading,
 * since the type pattern does not match null and the null-conditional count compares as false.
 */
using System;
using System.Globalization;
using Teltetec.Core.Infrastructure.CoreTypes;
using MvvmCross.Platform.Converters;
using Raldalia.Core.Domain.Strings;

namespace Raldalia.Application.Converters
{
    public class MusicNowTitleConverter : MvxValueConverter<MyMix, string>
    {
        protected override string Convert(MyMix value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case MyMix myMix:
                    {
                        if (myMix.Genres?.Count > 0)
                        {
                            return myMix.Genres[0].Name;
                        }

                        break;
                    }
            }

            return Translation.home_heading_playme;
        }
    }
}
