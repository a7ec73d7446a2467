using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Platform names used in asset bundle paths and manifest names.
    /// </summary>
    public static class PlatformUtility
    {
        /// <summary>
        /// "iOS" on iPhone players, "Android" everywhere else (the Android bundle set is the
        /// default one).
        /// </summary>
        public static string GetPlatformName()
        {
            return Application.platform == RuntimePlatform.IPhonePlayer ? "iOS" : "Android";
        }
    }
}
