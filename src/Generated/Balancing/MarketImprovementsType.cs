/*
 * Market improvement kinds numbered 1 to 13 without gaps, with None at zero.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    public enum MarketImprovementsType
    {
        None = 0,
        /// <summary>
        /// Casting an integer outside 0 to 13 still yields a value of this type, but Enum.IsDefined
        /// reports it as false.
        /// </summary>
        ContractSlotBonus = 1,
        CoinsBonus = 2,
        PlayerXpBonus = 3,
        MarketXpBonus = 4,
        AncientScrollsBonus = 5,
        QuillsBonus = 6,
        AncientBooksBonus = 7,
        BarrelsBonus = 8,
        CartwheelBonus = 9,
        TradingScaleBonus = 10,
        IronNailsBonus = 11,
        ShinglesBonus = 12,
        HammerBonus = 13,
    }
}
