/*
 * Log categories with explicit int values from 1 to 53. The list skips 11, 24, 32, 42 and 46, and
 * 0 is not used either, so the default value has no name.
 */
namespace PELSALIA.AoK
{
	public enum LogMessageType : int
	{
		Unity = 1,

		Network  = 2,

		UserInterface = 3,

		Localization = 4,

		SceneLoading = 5,

		Preferences = 6,

		Balancing = 7,

		Device = 8,

		States = 9,

		Account = 10,

		GamePlay = 12,

		Camera = 13,

		Tracking = 14,

		BuildPipeline = 15,

		Assets = 16,

		Building = 17,

		Expansion = 18,

		Audio = 19,

		Cheat = 20,
		
		AppsFlyer = 21,

		Tutorial = 22,

		Quest = 23,

		Notifications = 25,

		Payment = 26,

		FarmEvents = 27,

		Facebook = 28,

		StartUp = 29,

		Contracts = 30,
		
		Chat = 31,
		
		BuffSystem = 33,
		
		Blog = 34,
		
		ClientGateway = 35,
		
		GooglePlayGames = 36,

    	SplunkLimit = 37,
    	
    	Coop = 38,
    	
    	Inventory = 39,
    	
    	League = 40,

		Player = 41,
		
		Loading = 43,

		FarmMachines = 44,

		Terms = 45,

		Advertisment = 47,
		
		CoopVillage = 48,
		
		PurchasePoint = 49,
		
		Trader = 50,
		
		CoopProjectBonus = 51,
		
		OutskirtDiscount = 52,
		
		OrcHunt = 53,
	}
}
