namespace PELSALIA.AoK
{
	using Generated;

	public class LeagueOverviewRewardDialogProperties : IUIProperties
	{
		public enum LeagueOverviewRewardDialogMode
		{
			FreePackage,
			GoldPackage,
			Offer
		}
		
		/// <summary>
		/// Determines which set of data is taken for displaying.
		/// </summary>
		public LeagueOverviewRewardDialogMode Mode;

		/// <summary>
		/// Equals char id
		/// </summary>
		public int Id;

		/// <summary>
		/// Equals lock state
		/// </summary>
		public bool BlockedByLeagueLevel;

		/// <summary>
		/// required league level text id, used for tooltip
		/// </summary>
		public string RequiredLeagueTextId;
		
		/// <summary>
		/// Description shown instead of the bonus text for coop gold packages.
		/// </summary>
		public string PackageRewardTitleTextId;

		/// <summary>
		/// required league level sub level, used for tooltip
		/// </summary>
		public int RequiredLeagueSubLevel;

		/// <summary>
		/// Mode of the current league, used for configuring the display.
		/// </summary>
		public LeagueCategoryType LeagueCategoryType;
	}
}
