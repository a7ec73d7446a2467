namespace PELSALIA.AoK
{
    /// <summary>
    /// Device locale as the iOS plugin reports it; here taken from the process culture.
    /// </summary>
    public static class IOSLanguageDetectionPlugin
    {
        public static string GetISO639LanguageCode() => AndroidNativeSdkBridge.GetLanguage();

        public static string GetISO3166CountryCode() => AndroidNativeSdkBridge.GetCountry();
    }
}
