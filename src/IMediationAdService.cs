/*
 * Rewarded ad service: initialize, check readiness, get or set the personalised ad status, show a
 * rewarded video with optional success and failure callbacks, and open a test suite.
 */
namespace PELSALIA.AoK
{
	public interface IMediationAdService
	{
		void Initialize();
		
		bool IsVideoAdReadyToShow { get; }
		bool IsInitialized { get; }
		
		PersonalisedAdStatus PersonalisedAdsStatus { get; set; }
		
		void ShowRewardedVideo(System.Action successCallback = null, System.Action failCallback = null);
		void ShowTestSuite();
	}
}
