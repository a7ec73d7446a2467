/*
 * Turns server parameters into trader model objects. These are an event with its balancing
 * difficulty and timers, a purchasable package with a derived old price, or a final reward package
 * whose purchased state comes from pending inventory.
 */
namespace PELSALIA.AoK
{
	using PELSALIA.AoK.Generated.Balancing;
	using PELSALIA.AoK.Generated.Protobuf;

	public static class TraderEventBuilder
	{
		public static TraderEventData Build(EventParam param)
		{
			var eventType = BalancingDataService.GetBalancingData<farmEventType>(param.TypeId);
			difficultyLevelType difficultyLevel = null;
			// Searches for the balancing difficulty whose level equals the server's MaxDifficulty.
			// With no match, the event is logged and null is returned.
			foreach (var balancingDifficultyLevel in eventType.difficultyLevel)
			{
				if (balancingDifficultyLevel.level == param.MaxDifficulty)
				{
					difficultyLevel = balancingDifficultyLevel;
					break;
				}
			}

			if (difficultyLevel == null)
			{
				GGLog.LogWarning("Could not get difficulty data! Server sent max difficulty level: " + param.MaxDifficulty, LogMessageType.PurchasePoint);
				return null;
			}

			var traderEvent = new TraderEventData
			{
				Id = param.EventId,
				Name = eventType.name,
				Type = (FarmEventsType) param.TypeId,
				RequiredLevel = eventType.requPlayerLevelSpecified ? eventType.requPlayerLevel : 0,
				TimeUntilStart = new ProgressTime(param.StartTime, param.StartTime),
				RemainingRunningTime = GetCurrentDuration(param),
				Level = difficultyLevel
			};
			return traderEvent;
		}
		
		public static TraderEventPackage Build(TradeParam param)
		{
			// Only the first cost and first reward entries are used, and an empty list throws on
			// indexing.
			var costParam = param.Cost[0];
			var rewardParam = param.Reward[0];
			// oldPrice reverses the discount percentage. Example: Amount 80 with Discount 20 gives
			// 80 / 80 * 100 = 100.
			var eventPackage = new TraderEventPackage
			{
				id = param.OfferId,
				newPrice = (int) costParam.Amount,
				oldPrice = RoundToInt(costParam.Amount / (100f - param.Discount) * 100f),
				costResource = (ResourcesType) costParam.TypeId,
				rewardResource = (ResourcesType) rewardParam.Id,
				discount = param.Discount,
				amount = rewardParam.Amount,
				isPurchased = param.BoughtAmount >= param.MaxPurchases
			};
			return eventPackage;
		}

		public static TraderEventPackage Build(ItemParam param)
		{

			// The package counts as purchased while no TraderEveentFulfilled item is pending. Its
			// price and cost fields keep their defaults.
			var eventPackage = new TraderEventPackage
			{
				id = param.StageId,

				rewardResource = (ResourcesType) param.TypeId,
				amount = (int) param.Amount,
				isPurchased = PendingInventoryService.GetPendingItemsByType(PendingInventoryType.TraderEveentFulfilled).Count <=
				              0
			};
			return eventPackage;
		}

		private static int RoundToInt(double value)
		{
			// Rounds halves away from zero, so 2.5 becomes 3 instead of the 2 that banker's
			// rounding gives.
			return (int) System.Math.Round(value, System.MidpointRounding.AwayFromZero);
		}

		private static ProgressTime GetCurrentDuration(EventParam eventParam)
		{
			// A StartTime of 0 or less reduces the first argument. Example: Duration 3600 and
			// StartTime -600 give 3000 and 3600. A positive StartTime passes Duration twice.
			return eventParam.StartTime <= 0
				? new ProgressTime(eventParam.Duration + eventParam.StartTime, eventParam.Duration)
				: new ProgressTime(eventParam.Duration, eventParam.Duration);
		}
	}
}
