/*
 * Translates a string through the application's localization manager after trimming newlines and
 * spaces from both ends, and returns the string untrimmed when no manager is available.
 */
namespace i18n
{
    public static class StringExtensions
    {
        public static string Translate(this string str)
        {
            var localizationManager = GuitarApplication.ApplicationGraph.GetLocalizationManager();
            return localizationManager != null ? localizationManager.GetLocalizedValue(str.Trim('\n', ' ')) : str;
        }
    }
}
