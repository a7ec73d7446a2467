/*
 * Turns seconds and dates into display text. For a duration it rounds up, clamps negatives to zero
 * and picks a style: one or two coarse units through Units, or a clock format by default. A
 * missing or foreign format object falls back to the exact duration or the general date format.
 */
using System;
using Core.Localization;

namespace PELSALIA.AoK
{
    /// <summary>
    /// The game's duration and date formats for Localize.Duration and Localize.DateTime, which
    /// pass a FarmFormatterDurationType or FarmFormatterDateTimeType as the format argument.
    /// </summary>
    public class FarmFormatter : ILocalizeFormatter
    {
        public string FormatDuration(double seconds, object formatType)
        {
            // Rounding happens before the clamp: 59.2 s becomes 60 and shows as "01:00", and -5 s
            // becomes 0 and shows as "00:00".
            var span = TimeSpan.FromSeconds(Math.Max(0d, Math.Ceiling(seconds)));
            // Any object that is not a FarmFormatterDurationType, including null, is treated as
            // LongTimeExact. Any type other than the two vague ones uses the exact branch.
            var type = formatType is FarmFormatterDurationType t ? t : FarmFormatterDurationType.LongTimeExact;

            switch (type)
            {
                case FarmFormatterDurationType.ShortTimeVague:
                    return Units(span, 1);
                case FarmFormatterDurationType.LongTimeVague:
                    return Units(span, 2);
                default:
                    if (span.Days > 0)
                    {
                        // Example: 90061 s is 1 day, 1 h, 1 min and 1 s, which gives "1d
                        // 01:01:01". Days are not padded.
                        return $"{span.Days}d {span.Hours:00}:{span.Minutes:00}:{span.Seconds:00}";
                    }
                    // 3725 s gives "01:02:05", while 65 s drops the hours and gives "01:05".
                    return span.Hours > 0
                        ? $"{span.Hours:00}:{span.Minutes:00}:{span.Seconds:00}"
                        : $"{span.Minutes:00}:{span.Seconds:00}";
            }
        }

        public string FormatDateTime(DateTime dateTime, object formatType)
        {
            var type = formatType is FarmFormatterDateTimeType t ? t : FarmFormatterDateTimeType.Default;
            switch (type)
            {
                // These are the standard .NET date format letters, so the output follows the
                // current culture.
                case FarmFormatterDateTimeType.LongTime: return dateTime.ToString("T");
                case FarmFormatterDateTimeType.LongDate: return dateTime.ToString("D");
                case FarmFormatterDateTimeType.ShortTime: return dateTime.ToString("t");
                case FarmFormatterDateTimeType.ShortDate: return dateTime.ToString("d");
                default: return dateTime.ToString("g");
            }
        }

        /// <summary>
        /// The largest non-zero units, at most count of them, e.g. "2h 5m"; "0s" for zero.
        /// </summary>
        private static string Units(TimeSpan span, int count)
        {
            int[] values = { span.Days, span.Hours, span.Minutes, span.Seconds };
            string[] names = { "d", "h", "m", "s" };
            string result = string.Empty;
            for (int i = 0; i < values.Length && count > 0; i++)
            {
                // Once a unit has been written, later zero units still count. With count 2, 3605 s
                // gives "1h 0m" and not "1h 5s".
                if (values[i] > 0 || (result.Length > 0))
                {
                    result += (result.Length > 0 ? " " : string.Empty) + values[i] + names[i];
                    count--;
                }
            }
            return result.Length > 0 ? result : "0s";
        }
    }
}
