/*
 * Shows a nullable date as text, using the localized "NotInformed" text when there is no value.
 */
using System;
using System.Globalization;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using MyMoviesCollectionMobile.Core.Helpers;
using MyMoviesCollectionMobile.Core.Plugins;

namespace MyMoviesCollectionMobile.Core.Converters
{
    public class NullableDateValueConverter : MvxValueConverter<DateTime?, string>
    {
        protected override string Convert(DateTime? value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            var currentCulture = Mvx.Resolve<ICulturePlugin>();

            if (!value.HasValue)
            {
                return currentCulture.LanguageText("NotInformed");
            }

            // Formatting goes through the ToForm helper with the culture plugin's CultureInfo; the
            // binding's cultureInfo argument is ignored.
            return value.Value.ToForm(currentCulture.CurrentCultureInfo());
        }
    }
}
