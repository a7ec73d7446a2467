/*
 * Cheat groupings with explicit values; Uncategorized is 0 and the default.
 */
namespace PELSALIA.AoK
{
	public enum CheatCategory
	{
		Uncategorized = 0,
		Tutorial = 1,
		Player = 2,
		Inventory = 3,
		Quests = 4,
		FarmEvents = 5,
		Tests = 6,
		Storage = 7,
		Coop = 8,
	}
}
