/*
 * Outskirts kinds with explicit values declared out of numeric order; 9, 10, 11 and 14 have no
 * member.
 */
namespace PELSALIA.AoK.Generated.Balancing
{
    public enum OutskirtsType
    {
        None = 0,
        PlayerLeagueEvent = 6,
        CoopLeagueEvent = 7,
        WheelOfFortune = 5,
        HiddenStash = 16,
        FarmMachineMarketXp = 12,
        FarmMachinePlayerXp = 13,
        FarmMachineHappiness = 15,
        Academy = 1,
        Nursery = 4,
        ManaWell = 3,
        Watchtower = 8,
        Market = 2,
    }
}
