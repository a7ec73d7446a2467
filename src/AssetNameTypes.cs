/*
 * Holds asset name strings in AssetName, where each value repeats its field name, and suffix
 * strings in AssetSuffixType that are appended to a base name. Of the 31 AssetName values, 27 end
 * in the Icon suffix "Icn" and four end in "Gfx".
 */
namespace PELSALIA.AoK
{
	/// <summary>
	/// Each value equals its field name, so renaming a field without also changing its value breaks
	/// that match.
	/// </summary>
	public static class AssetName
	{
		public const string HappinessNegativeIcn = "HappinessNegativeIcn";
		public const string ConstructionTimeIcn = "ConstructionTimeIcn";
		public const string PlusResearchIcn = "PlusResearchIcn";
		public const string ExpandFarmIcn = "ExpandFarmIcn";
		public const string LockIcn = "LockIcn";
		public const string PenIcn = "PenIcn";
		public const string QuestFinishIcn = "QuestFinishIcn";
		public const string XpAdventureIcn = "XpAdventureIcn";
		public const string GoldIcn = "GoldIcn";
		public const string DecorationsIcn = "DecorationsIcn";
		public const string WorkersIcn = "WorkersIcn";
		public const string ContractsMarketIcn = "ContractsMarketIcn";
		/// <summary>
		/// One of the four values ending in "Gfx" rather than "Icn", so it cannot be built as a
		/// base name plus AssetSuffixType.Icon.
		/// </summary>
		public const string SquirrelDecoGfx = "SquirrelDecoGfx";
		public const string AllianceLeaderIcn = "AllianceLeaderIcn";
		public const string HappinessPositiveIcn = "HappinessPositiveIcn";
		public const string QuestUpdateIcn = "QuestUpdateIcn";
		public const string StorageIcn = "StorageIcn";
		public const string InviteFriendsIcn = "InviteFriendsIcn";
		public const string PrimeSaleIcn = "PrimeSaleIcn";
		public const string XpIcn = "XpIcn";
		public const string XPFishingIcn = "XPFishingIcn";
		public const string AllianceDeputyIcn = "AllianceDeputyIcn";
		public const string XpFillGfx = "XpFillGfx";
		public const string DialogInnerContainerGfx = "DialogInnerContainerGfx";
		public const string MarketXpIcn = "MarketXpIcn";
		public const string XpAdventureFillGfx = "XpAdventureFillGfx";
		public const string AllianceMemberIcn = "AllianceMemberIcn";
		public const string CooperativeIcn = "CooperativeIcn";
		public const string ExpansionSaleIcn = "ExpansionSaleIcn";
		public const string TimeIcn = "TimeIcn";
		public const string CoinsIcn = "CoinsIcn";
	}
	
	/// <summary>
	/// Start, Middle and End begin with an underscore but Icon does not. "Bar" + Start gives
	/// "Bar_Start", while "Gold" + Icon gives "GoldIcn", the same text as AssetName.GoldIcn.
	/// </summary>
	public static class AssetSuffixType
	{
		public const string Icon = "Icn";
		public const string Start = "_Start";
		public const string Middle = "_Middle";
		public const string End = "_End";
	}
}
