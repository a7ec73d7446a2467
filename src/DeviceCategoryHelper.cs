using Elroria.Core.Tracking;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Device category from the platform and screen size, by the same rule Tracking uses.
    /// </summary>
    public static class DeviceCategoryHelper
    {
        public static DeviceType GetDeviceCategory(float screenDiagonalInches)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                string model = SystemInfo.deviceModel;
                if (model.Contains("iPad")) return DeviceType.iPad;
                if (model.Contains("iPod")) return DeviceType.iPod;
                return DeviceType.iPhone;
            }

            // A diagonal above 6 inches counts as a tablet.
            return screenDiagonalInches > 6 ? DeviceType.Tablet : DeviceType.Phablet;
        }
    }
}
