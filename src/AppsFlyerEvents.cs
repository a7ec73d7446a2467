/*
 * Tracking event name strings; two contain a {0} slot that is filled with a value before use.
 */
namespace PELSALIA.AoK
{
	public static class AppsFlyerEvents
	{
		/// <summary>
		/// string.Format(LEVELX_ACHIEVED, 5) gives "af_level5_achieved".
		/// </summary>
		public const string LEVELX_ACHIEVED = "af_level{0}_achieved";
		public const string CURRENT_LEVEL = "af_current_level";
		public const string COOP_JOINED = "af_joined_alliance";
		public const string FIRST_PURCHASE = "af_first_ingame_purchase";
		public const string AD_WATCHED_UNITY = "ad_watched_unity";
		public const string PU_CLUSTER_PURCHASED = "PU_Cluster_{0}";
	}
}
