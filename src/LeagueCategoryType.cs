/*
 * League categories 0 to 2, with None as -1, so the default value 0 is PlayerLeague rather than
 * None.
 */
namespace PELSALIA.AoK
{
	public enum LeagueCategoryType
	{
		None = -1,
		PlayerLeague = 0,
		CoopLeague = 1,
		CollectLeague = 2
	}
}
