/*
 * Turns a numeric balancing value into display text, choosing seconds, percentage, duration or
 * plain number formatting by the valueType string, and optionally wraps non-zero results in the
 * value_nominal_add template.
 */
using Core.Localization;

namespace PELSALIA.AoK
{
    public static class ValueTypeTypes
    {
        private const string Percentage = "percentage";
        private const string Time = "time";
        private const string TimeAbsolute = "timeAbsolute";

        public static string GetLocalizedText(string valueType, double value, bool addPlus = false)
        {
            string result;
            switch (valueType)
            {
                case TimeAbsolute:
                    result = Localize.Text("timeDisplay_seconds", value);
                    break;
                case Percentage:
                    result = Localize.Percentage(value);
                    break;
                case Time:
                    result = Localize.Duration(value);
                    break;
                default:

                    // Unknown types give an empty string for zero. With addPlus, zero is returned
                    // unwrapped, so it stays empty.
                    result = Mathd.Approximately(value, 0d) ? string.Empty : Localize.Number(value);
                    break;
            }

            if (addPlus && !Mathd.Approximately(value, 0d))
            {
                return Localize.Text("value_nominal_add", result);
            }

            return result;
        }
    }
}
