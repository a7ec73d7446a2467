/*
 * Farm event kinds with explicit values that have gaps and are not declared in numeric order.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    public enum FarmEventsType
    {
        None = 0,
        PlayerPoints = 10,
        CoopPoints = 11,
        ExpansionDiscount1 = 23,
        ExpansionDiscount2 = 24,
        ExpansionDiscount3 = 25,
        ExpansionDiscount4 = 26,
        ExternalBarnDiscount1 = 31,
        ExternalBarnDiscount2 = 32,
        ExternalBarnDiscount3 = 33,
        ExternalBarnDiscount4 = 34,
        /// <summary>
        /// PurchasePoints is 27, which falls between ExpansionDiscount4 (26) and
        /// ExternalBarnDiscount1 (31) even though it is declared after both.
        /// </summary>
        PurchasePoints = 27,
        Trader = 28,
        CoopProjectsBonus = 29,
    }
}
