/*
 * Shows only the year of a nullable date, or the localized "NotInformed" text when the date is
 * null.
 */
using System;
using System.Globalization;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using MyMoviesCollectionMobile.Core.Plugins;

namespace MyMoviesCollectionMobile.Core.Converters
{
    public class NullableDateYearValueConverter : MvxValueConverter<DateTime?, string>
    {
        protected override string Convert(DateTime? value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            if (!value.HasValue)
            {
                return Mvx.Resolve<ICulturePlugin>().LanguageText("NotInformed");
            }

            // Month and day are dropped, and the year is printed as plain digits with no culture
            // formatting.
            return value.Value.Year.ToString();
        }
    }
}
