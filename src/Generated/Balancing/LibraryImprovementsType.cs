/*
 * Library improvement kinds numbered 1 to 10 without gaps; None at zero is what an uninitialized
 * value reads as.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    public enum LibraryImprovementsType
    {
        None = 0,
        LogsBonus = 1,
        PlanksBonus = 2,
        FurnitureBonus = 3,
        BouldersBonus = 4,
        BlocksBonus = 5,
        PillarsBonus = 6,
        FlourBonus = 7,
        BreadBonus = 8,
        IronOreBonus = 9,
        IronBarsBonus = 10,
    }
}
