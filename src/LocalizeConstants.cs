using Core.Localization;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Named arguments for the Localize number formatting calls.
    /// </summary>
    public static class LocalizeConstants
    {
        public static class NumberOptions
        {
            /// <summary>
            /// Whole numbers, no decimal places.
            /// </summary>
            public const DecimalPrecision NoDecimals = DecimalPrecision.WholeNumbers;
        }
    }
}
