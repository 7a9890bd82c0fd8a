/*
 * Picks the image URI to bind from a list of thumbnail sets by taking the Biggest URI of the first
 * set.
 */
using System;
using System.Linq;
using MvvmCross.Platform.Converters;
using System.Globalization;
using System.Collections.Generic;
using Teltetec.Core.Infrastructure.CoreTypes;

namespace Raldalia.Application.Converters
{
    public class ImageSetToUriConverter : MvxValueConverter<List<Thumbnails>, Uri>
    {
        protected override Uri Convert(List<Thumbnails> value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // An empty list or a null first entry also yields null, through FirstOrDefault and the
            // null-conditional operator.
            return value.FirstOrDefault()?.Biggest;
        }
    }
}
