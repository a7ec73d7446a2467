/*
 * Farm management tabs with fixed ids; Current is -1. Ids are not in declaration order: TreatShop
 * (19) is listed after MysteryChests (21).
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
	public enum FarmManagementTabType
	{
		Current = -1,
		Goods = 1,
		FarmSupplies = 7,
		DollarPackages = 11,
		LoyaltyPackages = 12,
		TournamentPackages = 20,
		MysteryChests = 21,
		TreatShop = 19,
	}
}
