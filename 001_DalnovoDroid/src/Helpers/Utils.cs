/*
 * Parses HTML into styled text, passing the legacy mode flag on Android N and later, where the
 * single-argument Html.FromHtml is deprecated.
 */
using Android.OS;
using Android.Text;

namespace Dalnovo.Droid.Helpers
{
    static class Utils
    {
        public static ISpanned FromHtml(this string text)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
            {
                return Html.FromHtml(text, FromHtmlOptions.ModeLegacy);
            }
            else
            {
                return Html.FromHtml(text);
            }
        }
    }
}
