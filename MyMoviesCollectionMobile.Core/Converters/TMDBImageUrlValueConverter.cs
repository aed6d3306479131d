using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace MyMoviesCollectionMobile.Core.Converters
{
    public class TMDBImageUrlValueConverter : MvxValueConverter<string, string>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            // Without a path there is no image: null lets the image view show its default one.
            if (string.IsNullOrWhiteSpace(value))
                return null;

            // Parameter supplies the width after 'w'. Slashes are trimmed from value to avoid a
            // doubled slash.
            return string.Format("https://image.tmdb.org/t/p/w{0}/{1}", parameter, value.Trim('/'));
        }
    }
}
