/*
 * Maps a rating to a star count by halving it.
 */
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace MyMoviesCollectionMobile.Core.Converters
{
    public class StarRatingValueConverter : MvxValueConverter<double, float>
    {
        protected override float Convert(double value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is cast to float before dividing, so 7.0 gives 3.5 stars.
            return (float)value / 2;
        }
    }
}
