using System.IO;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Product values of the device (Android Build.MODEL, BRAND, ...). Here they are read from the
    /// machine's DMI data where present.
    /// </summary>
    public static class ProductValueHelper
    {
        public static string GetProductModel() => SystemInfo.deviceModel;
        public static string GetProductBrand() => ReadDmi("sys_vendor");
        public static string GetProductName() => ReadDmi("product_name");
        public static string GetProductManufacturer() => ReadDmi("board_vendor");

        /// <summary>
        /// Android device name; this is no Android device.
        /// </summary>
        public static string GetAndroidDevice() => string.Empty;

        private static string ReadDmi(string entry)
        {
            string path = "/sys/class/dmi/id/" + entry;
            try
            {
                return File.Exists(path) ? File.ReadAllText(path).Trim() : string.Empty;
            }
            catch (IOException)
            {
                return string.Empty;
            }
            catch (System.UnauthorizedAccessException)
            {
                return string.Empty;
            }
        }
    }
}
