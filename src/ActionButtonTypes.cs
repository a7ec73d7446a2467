/*
 * Holds two enums. ActionButtonType lists the kinds an action button element reports.
 * AdvisorShowMeType lists show-me targets with fixed numbers.
 */
namespace PELSALIA.AoK
{
	/// <summary>
	/// Members have no explicit values, so they number from 0 in declaration order: All is 0 and
	/// Blog is 1. Inserting or reordering a member changes the number of every later one.
	/// </summary>
	public enum ActionButtonType
	{
		All,
		Blog,
		PI_PlayerLeagueReward,
		PI_PlayerLeagueRanking,
		PI_CoopLeagueReward,
		PI_CoopLeagueRanking,
		PI_CafeGift,
		PI_Sony,
		CoopLevelUp,
		ProjectFinished,
		SaveAccount,
		ThemedEvents,
		Watertower,
		Dog,
		PlayerLeagueStart,
		CoopLeagueStart,
		PromoteLeagueLevel,
		DemoteLeagueLevel,
		PI_System,
		Adventures,
		PI_WelcomeBack,
		Cafe,
		PI_Satisfaction,
		PI_SkyGift,
		PI_CollectLeagueReward,
		PI_CollectLeagueRanking,
		PI_BirthdayGift,
		ExpansionDiscount,
		PI_FriendGift,
		PI_PurchasePointsReward,
		CoopInvitation,
		Trader,
		GoldGrowthPackageAvailable,
		ExternalBarnDiscount,
	}
	
	/// <summary>
	/// Values are explicit and skip 6 and 8, so casting either of those integers gives a value with
	/// no named member.
	/// </summary>
	public enum AdvisorShowMeType
	{
		None =0,
		Level = 1,
		Workers = 2,
		Loyalty = 3,
		Tournament = 4,
		SpecialCoupons = 5,
		PawPrints = 7,
		CoopFunds = 9,
	}
}
