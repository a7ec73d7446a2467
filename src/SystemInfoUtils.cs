/*
 * Derives a device identifier by hashing Unity's SystemInfo.deviceUniqueIdentifier with SHA-256,
 * so callers get a fixed-length value instead of the raw platform string.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace PELSALIA.AoK
{
    public static class SystemInfoUtils
    {
        public const String kBypassDeviceIdKey = "kBypassDeviceIdKey";
        private const String kFirstDeviceIdKey = "FirstDeviceIdKey";

        public static string GetDeviceUniqueIdentifier()
        {
            string deviceUniqueIdentifier = GetPlainDeviceUniqueIdentifier();
            return GetStringSha256Hash(deviceUniqueIdentifier);
        }

        public static String GetPlainDeviceUniqueIdentifier()
        {
            String deviceIdentifier = SystemInfo.deviceUniqueIdentifier;
            return deviceIdentifier;
        }

        private static string GetStringSha256Hash(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return String.Empty;
            }

            // The text's UTF-8 bytes are hashed. BitConverter's dashed uppercase hex is then
            // joined into 64 hex characters. An empty input yields an empty string.
            using (var sha = new SHA256Managed())
            {
                byte[] textData = Encoding.UTF8.GetBytes(text);
                byte[] hash = sha.ComputeHash(textData);
                return BitConverter.ToString(hash).Replace("-", String.Empty);
            }
        }
    }
}
