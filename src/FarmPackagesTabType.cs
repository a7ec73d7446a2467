/*
 * Package shop tabs numbered 1 to 5, with None as 0.
 */
namespace PELSALIA.AoK
{
	public enum FarmPackagesTabType
	{
		None = 0,
		FarmDolars = 1,
		LoyaltyPoints = 2,
		DogTreats = 3,
		TournamentCoins = 4,
		MysteryChests = 5,
	}
}
