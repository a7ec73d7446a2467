/*
 * Startup initialization steps with values from 0 to 100, rising strictly down the list with gaps,
 * from Locale to LoadScene and then Done. Comparing two steps numerically tells which one comes
 * later: Balancing (39) is below Network (45).
 */
namespace PELSALIA.AoK
{
	public enum InitializationStep
  {
		None = 0,
		Locale = 5,
		Settings = 7,
		Lock = 9,
		MiniLoca = 12,
		ExtLogging = 15,
		DeviceInfo = 18,
		Environment = 21,
		Core = 23,
		Tracking = 26,
		TouchConsole = 27,
		Facebook = 29,
		Notifications = 32,
		/// <summary>
		/// Sits between Notifications (32) and Configurations (36); any new step placed here needs
		/// an unused value in that range to keep the ordering.
		/// </summary>
		AssetBundels = 33,
		Configurations = 36,
		Balancing = 39,
		Audio = 42,
		Network = 45,
		Restrictions = 48,
		Localization = 51,
		NetworkCommunication = 54,
		Connecting = 60,
		Login = 64,
		InitializeCoopProjects = 68,
		RequestPlayerInfo = 72,
		Payment = 76,
		RequestInventory = 80,
		RequestFarmInfo = 84,
		RequestProductionInfo = 88,
		RequestQuestInfo = 92,
		RequestFacebookPointInfo = 93,
		RequestFarmAchievementInfo = 94,
		RequestSubscriptionInfo = 95,
		LoadScene = 96,
		Done = 100,
  }
}
