/*
 * Converts an HTML string to styled text, using the flag-taking overload in legacy mode on API 24
 * and later and the single-argument overload on older versions.
 */
using Android.Text;
using Android.OS;

namespace MyMoviesCollectionMobile.Droid.Helpers
{
    public static class FromHtmlHelper
    {
        public static ISpanned SecureFromHtml(this string str)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
            {
                return Html.FromHtml(str, FromHtmlOptions.ModeLegacy);
            }
            return Html.FromHtml(str);
        }
    }
}
