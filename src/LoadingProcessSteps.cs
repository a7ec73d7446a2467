/*
 * Loading milestones numbered 0 to 19 without gaps, from app start to scene loaded, each one more
 * than the one before.
 */
namespace PELSALIA.AoK
{
	public enum LoadingProcessSteps
	{
		APP_START = 0,
		CLIENT_START = 1,
		LOCALIZATION = 2,
		AUDIO = 3,
		NETWORK_SERVICE = 4,
		SPLUNK = 5,
		FEATURE_RESTRICTION = 6,
		CORE_SETUP = 7,
		NOTIFICATIONS = 8,
		ASSETBUNDLES = 9,
		PRELOADSPRITES = 10,
		CONFIGURATIONS = 11,
		BALANCING = 12,
		CONNECT = 13,
		PLAYER_LOGGED_IN = 14,
		PLAYER_JOINED = 15,
		PAYMENT_SERVICE = 16,
		GAME_LOADED = 17,
		GAME_JOINED = 18,
		SCENE_LOADED = 19
	}
}
