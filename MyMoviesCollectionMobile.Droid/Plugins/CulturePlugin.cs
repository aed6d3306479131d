/*
 * Android's ICulturePlugin: picks the app's culture from the device language on first use and
 * looks up localized texts in the Core assembly's resources for that culture.
 */
using System.Globalization;
using System.Resources;
using MyMoviesCollectionMobile.Core.Plugins;
using MyMoviesCollectionMobile.Core.ViewModels;

namespace MyMoviesCollectionMobile.Droid.Plugins
{
    public class CulturePlugin : ICulturePlugin
    {
        /// <summary>
        /// The texts are the Core project's AppResources, found through BaseViewModel's assembly.
        /// </summary>
        private static readonly ResourceManager Texts = new ResourceManager("MyMoviesCollectionMobile.Core.Resources.AppResources", typeof(BaseViewModel).Assembly);
        private CultureInfo _cultureInfo;

        public CultureInfo CurrentCultureInfo()
        {
            // The culture is chosen once and cached; calling CheckCultureInfo again reads the
            // device language anew.
            if (_cultureInfo == null)
                CheckCultureInfo();

            return _cultureInfo;
        }

        /// <summary>
        /// Brazilian Portuguese on a device in Portuguese, English on any other.
        /// </summary>
        public void CheckCultureInfo()
        {
            _cultureInfo = new CultureInfo(CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "pt" ? "pt-BR" : "en-US");
        }

        public string LanguageText(string index)
        {
            // A key that the resources lack gives null.
            return Texts.GetString(index, CurrentCultureInfo());
        }
    }
}
