/*
 * Coop project kinds numbered 1 to 10 without gaps; None is zero, which is what an unset field of
 * this type holds.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    public enum CoopProjectsType
    {
        None = 0,
        PojectLogs = 1,
        ProjectBoulder = 2,
        ProjectPlanks = 3,
        ProjectsBlocks = 4,
        ProjectFlour = 5,
        ProjectsBread = 6,
        ProjectFurniture = 7,
        ProjectIronOre = 8,
        ProjectPillars = 9,
        ProjectIronBars = 10,
    }
}
