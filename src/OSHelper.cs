namespace PELSALIA.AoK
{
    /// <summary>
    /// Version of the operating system the game runs on.
    /// </summary>
    public static class OSHelper
    {
        public static string GetVersion()
        {
            return System.Environment.OSVersion.Version.ToString();
        }
    }
}
