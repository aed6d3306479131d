/*
 * Shows a nullable integer as text, or the localized "NotInformed" text when there is no value.
 */
using System;
using System.Globalization;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using MyMoviesCollectionMobile.Core.Plugins;

namespace MyMoviesCollectionMobile.Core.Converters
{
    public class NullableIntValueConverter : MvxValueConverter<int?, string>
    {
        protected override string Convert(int? value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            // Zero counts as not informed, the same as null, so a stored 0 is never shown as "0".
            if (!value.HasValue || value.Value == 0)
            {
                return Mvx.Resolve<ICulturePlugin>().LanguageText("NotInformed");
            }

            return value.Value.ToString();
        }
    }
}
