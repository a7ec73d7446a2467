using System.Globalization;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Device locale as the Android SDK reports it; here taken from the process culture.
    /// </summary>
    public static class AndroidNativeSdkBridge
    {
        public static string GetLanguage() => CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

        public static string GetCountry()
        {
            string name = CultureInfo.CurrentCulture.Name;
            int dash = name.IndexOf('-');
            return dash >= 0 ? name.Substring(dash + 1) : string.Empty;
        }
    }
}
