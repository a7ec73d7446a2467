/*
 * Holds shared trader state: the event schedule and the final reward package.
 */
namespace PELSALIA.AoK
{
	public static class TraderEventModel
	{
		public static readonly FarmEvents<TraderEventData> EventData = new FarmEvents<TraderEventData>("Trader Event");

		public static TraderEventPackage FinalRewardPackage { get; set; }
	}
}
