/*
 * Picks one of two texts packed in the binding parameter, based on a bool.
 */
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace MyMoviesCollectionMobile.Core.Converters
{
    public class StateValueConverter : MvxValueConverter<bool, string>
    {
        protected override string Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // The parameter is read as "falseText|trueText". With "Off|On", true gives "On"
                // and false gives "Off".
                var texts = ((string)parameter).Split('|');

                return value ? texts[1] : texts[0];
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
