/*
 * Bundles a player's PlayerData with the coop league, coop level, coop name and player league
 * values; only PlayerData stays reassignable after construction.
 */
namespace PELSALIA.AoK
{
    public class PlayerProfileData
    {
        public PlayerData PlayerData;

        public readonly int CoopLeagueId;
        public readonly int CoopLevel;
        public readonly string CoopName;
        public readonly int PlayerLeagueId;
        public PlayerProfileData(PlayerData playerData, int coopLeagueId, int coopLevel, string coopName, int playerLeagueId)
        {
            PlayerData = playerData;
            CoopLeagueId = coopLeagueId;
            CoopLevel = coopLevel;
            CoopName = coopName;
            PlayerLeagueId = playerLeagueId;
        }
    }
}
