/*
 * Coop improvement kinds with fixed integers; None is zero and no member takes 3.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    public enum CoopImprovementsType
    {
        None = 0,
        ProjectXpBonus = 1,
        ProjectTimeBonus = 2,
        BuyFundsBonus = 4,
        ProjectLoyaltyPointBonus = 5,
        ProjectCollectResourceBonus = 6,
    }
}
