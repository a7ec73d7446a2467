/*
 * Two market menu categories with fixed ids 6 and 22.
 */
namespace PELSALIA.AoK
{
    public enum MarketMenuCategoryType
    {
        MarketImprovement = 6,
        MainMarket = 22
    }
}
