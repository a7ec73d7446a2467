using Elroria.Core.Tracking;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Static device information, filled by DeviceInfoService.Initialize (screen values by
    /// DisplayMetricsHelper). Values read before that are empty.
    /// </summary>
    public static class DeviceInfoModel
    {
        public static string ProductModel;
        public static string ProductBrand = string.Empty;
        public static string ProductName;
        public static string ProductManufacturer;
        public static string AndroidDevice;

        public static string OS;
        public static string OSVersion;

        public static float FallbackDPI;
        public static Vector2 ReferenceCameraResolution;
        /// <summary>
        /// Pixels per inch of the screen, FallbackDPI when the system reports none.
        /// </summary>
        public static float DPI;
        /// <summary>
        /// Screen size in pixels.
        /// </summary>
        public static Vector2 Resolution;
        public static Vector2 ScreenSizeCm;
        public static float ScreenDiagonalInches;
        public static DeviceType DeviceCategory;
        public static string UniqueId;

        public static string CPUArchitecture;
        public static int CPUProcessorCount;
        /// <summary>
        /// MB.
        /// </summary>
        public static int CPUMemorySize;
        public static int CPUFreeMemorySize;
        public static bool Is64Bit;

        public static string GPUName;
        public static string GPUVendor;
        public static string GPUVersion;
        public static int GPUMemorySize;
        public static bool IsMultiThreadedRendering;
        public static int ShaderLevel;

        /// <summary>
        /// Wifi on a local network connection, Mobile3G otherwise.
        /// </summary>
        public static ConnectionType ConnectionType =>
            Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork
                ? ConnectionType.Wifi
                : ConnectionType.Mobile3G;

        public static PlatformType GetPlatformType()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return PlatformType.Android;
                case RuntimePlatform.IPhonePlayer:
                    return PlatformType.iOS;
                default:
                    return PlatformType.Unknown;
            }
        }
    }
}
