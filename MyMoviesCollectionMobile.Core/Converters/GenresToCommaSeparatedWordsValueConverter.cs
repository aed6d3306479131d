/*
 * Turns a list of genres into one readable phrase such as "A, B and C". A null or empty list
 * becomes the localized "NotInformed" text. Names are joined with commas, and the word before the
 * last name is the localized "And" in lower case.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using MyMoviesCollectionMobile.Core.Plugins;
using TMDbLib.Objects.General;

namespace MyMoviesCollectionMobile.Core.Converters
{
    public class GenresToCommaSeparatedWordsValueConverter : MvxValueConverter<List<Genre>, string>
    {
        protected override string Convert(List<Genre> value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            if (value == null || !value.Any())
            {
                return Mvx.Resolve<ICulturePlugin>().LanguageText("NotInformed");
            }

            var stringBuilder = new StringBuilder();
            var currentCulture = Mvx.Resolve<ICulturePlugin>();

            // Only the next-to-last item gets "and"; every other item gets ", ". For [A, B, C]
            // this builds "A, B and C, ". For [A] it builds "A, " because index Count-2 is -1 and
            // never matches.
            for (var i = 0; i < value.Count; i++)
            {
                if (i != value.Count - 2)
                {
                    stringBuilder.AppendFormat("{0}, ", value[i].Name);
                }
                else
                {
                    stringBuilder.AppendFormat("{0} {1} ", value[i].Name, currentCulture.LanguageText("And").ToLower());
                }
            }

            // Removes the trailing ", " left by the last item. "A, B and C, " is trimmed to "A, B
            // and C," and then to "A, B and C".
            return stringBuilder.ToString().Trim().Trim(',').Trim();
        }
    }
}
