using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Screen metrics of the device: resolution, DPI and the physical size derived from them.
    /// </summary>
    public static class DisplayMetricsHelper
    {
        private const float CmPerInch = 2.54f;

        public static void SetDisplayMetrics()
        {
            float dpi = Screen.dpi > 0 ? Screen.dpi : DeviceInfoModel.FallbackDPI;
            DeviceInfoModel.DPI = dpi;
            DeviceInfoModel.Resolution = new Vector2(Screen.width, Screen.height);

            if (dpi > 0)
            {
                Vector2 inches = DeviceInfoModel.Resolution / dpi;
                DeviceInfoModel.ScreenSizeCm = inches * CmPerInch;
                DeviceInfoModel.ScreenDiagonalInches = inches.magnitude;
            }
        }
    }
}
