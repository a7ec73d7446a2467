// Stand-in for Unity's SystemInfo: describes the host machine the stand-in runs on.
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";
        private static string s_DeviceId;

        /// <summary>
        /// Fixed here; Unity reports the device's hardware model.
        /// </summary>
        public static string deviceModel => "Headless";
        public static string deviceName => Environment.MachineName;
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string processorType => System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString();
        public static int processorCount => Environment.ProcessorCount;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static int graphicsMemorySize => 0;
        public static string graphicsDeviceName => "Null Device";
        public static string graphicsDeviceVendor => "None";
        public static string graphicsDeviceVersion => "NULL 1.0";
        public static int graphicsShaderLevel => 0;
        public static bool graphicsMultiThreaded => false;

        // One id per machine and user, kept like Unity keeps its device id.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_DeviceId == null)
                {
                    var bytes = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                    s_DeviceId = Convert.ToHexString(bytes).ToLowerInvariant();
                }
                return s_DeviceId;
            }
        }
    }
}
