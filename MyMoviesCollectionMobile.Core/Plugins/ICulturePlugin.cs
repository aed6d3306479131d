/*
 * Gives the current culture and localized texts by key.
 */
using System.Globalization;

namespace MyMoviesCollectionMobile.Core.Plugins
{
    public interface ICulturePlugin
    {
        CultureInfo CurrentCultureInfo();

        void CheckCultureInfo();

        /// <summary>
        /// Keys such as "NotInformed" and "And" are used by the value converters.
        /// </summary>
        string LanguageText(string index);
    }
}
