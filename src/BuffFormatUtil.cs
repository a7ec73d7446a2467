/*
 * Turns a balancing buff into a localized, signed value label. The public overload looks the buff
 * up by id, and the private one picks which field to format.
 */
using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;
using System;

namespace PELSALIA.AoK
{
    public static class BuffFormatUtil
    {
        public static string GetBuffValueString(int buffId, int specificValue = -1)
        {
            // An id of zero or below skips the lookup, and a missing buff also yields an empty
            // string.
            var buff = buffId > 0 ? BalancingDataService.GetBalancingData<buffType>(buffId) : null;
            return buff == null ? string.Empty : GetBuffValueString(buff, specificValue);
        }

        private static string GetBuffValueString(buffType buffData, int specificValue = -1)
        {
            // Fields are checked in the order factor, flat addition, on-top, and the first
            // specified one wins. A specificValue other than -1 replaces that field's value: for
            // example, -15 here picks the subtract key with 15 formatted as a percentage.
            if (buffData.factorAdditionSpecified)
            {
                var val = specificValue == -1 ? buffData.factorAddition : specificValue;
                return Localize.Text(val < 0 ? "value_nominal_subtract" : "value_nominal_add", Localize.Percentage(Math.Abs(val)));
            }
            if (buffData.additionSpecified)
            {
                var val = specificValue == -1 ? buffData.addition : specificValue;
                return Localize.Text(val < 0 ? "value_nominal_subtract" : "value_nominal_add", Localize.Number(Math.Abs(val)));
            }
            if (buffData.onTopSpecified)
            {
                var val = specificValue == -1 ? buffData.onTop : specificValue;
                return Localize.Text(val < 0 ? "value_nominal_subtract" : "value_nominal_add",
                    buffData.target == buffTargetType.TIME ? Localize.Duration(Math.Abs(val), FarmFormatterDurationType.ShortTimeVague) : Localize.Number(Math.Abs(val)));
            }
            return string.Empty;
        }
    }
}
