/*
 * Time helpers that return elapsed seconds as floats from a UTC reference, and truncated Unix
 * seconds from a DateTime whose Kind the subtraction ignores.
 */
namespace PELSALIA.AoK
{
    using System;

    public static class TimeUtil
    {
        /// <summary>
        /// Captured once, when the type's static fields initialize, so RealTimeSinceStartup counts
        /// from that moment rather than from launch.
        /// </summary>
        private static readonly DateTime startingTime = DateTime.UtcNow;

        public static float RealTimeSinceStartup => (float)DateTime.UtcNow.Subtract(startingTime).TotalSeconds;

        public static float RealTimeSinceDate(DateTime startTime) =>
            (float)DateTime.UtcNow.Subtract(startTime).TotalSeconds;

        public static long TimeStamp(DateTime dateTime)
        {
            var timeStamp = (long)(dateTime - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;

            return timeStamp;
        }
    }
}
