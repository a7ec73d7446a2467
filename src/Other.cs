/*
 * Groups small shared values: durations counted in seconds, a plain value struct for one trader
 * event package, and factors for converting between inches and centimeters.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public static class TimeConstants
    {
        public const int Second = 1;
        public const int MinuteInSeconds = 60;
        /// <summary>
        /// Evaluates to 1 * 60 * 60 = 3600 at compile time.
        /// </summary>
        public const int HourInSeconds = 1 * MinuteInSeconds * 60;
    }

    public struct TraderEventPackage
    {
        public int id;
        public ResourcesType costResource;
        public ResourcesType rewardResource;
        public int newPrice;
        public int oldPrice;
        public int discount;
        public int amount;
        public bool isPurchased;
    }

    public static class UnitLengthType
    {
        public const float InchesToCentimeters = 2.54f;
        /// <summary>
        /// This is 1 / 2.54 rounded to six places, so 2.54f * 0.393701f gives about 1.0000005, not
        /// exactly 1.
        /// </summary>
        public const float CentimetersToInches = 0.393701f;
    }
}
