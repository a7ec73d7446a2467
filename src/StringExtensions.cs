using System;

namespace PELSALIA.AoK
{
    public static class StringExtensions
    {
        /// <summary>
        /// The string is the member name, for example "MainFarm".ToEnum&lt;SceneType&gt;(). An unknown
        /// name throws.
        /// </summary>
        public static T ToEnum<T>(this string value) where T : struct, Enum
        {
            return Enum.Parse<T>(value);
        }
    }
}
