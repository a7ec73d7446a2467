/*
 * A/B test setup: serializable parameters per test type, with a starting player id, a group factor
 * and an active flag.
 */
namespace PELSALIA.AoK
{
	[System.Serializable]
	public struct ABTestParameters
	{
		public ABTestType AbTestType;
		public long StartingPlayerId;
		public int TestGroupFactor;
		public bool IsActive;
	}
	
	public enum ABTestType
	{
		RefreshOfferButton,
		BattleIntro,
	}
}
