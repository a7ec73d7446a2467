/*
 * Keeps trader state in TraderEventModel and announces changes through TraderEventsUpdated. When
 * the schedule changes and an event is active, it requests trader info, and SetTraderInfo later
 * stores packages and dispatches. Otherwise it dispatches at once.
 */
namespace PELSALIA.AoK
{
	using System;
	using System.Collections.Generic;

	public static class TraderEventService
	{
		/// <summary>
		/// Subscribes on first use of the class, and nothing in this class removes these handlers.
		/// </summary>
		static TraderEventService()
		{
			PlayerInventoryModel.PendingInventoryItemAdded += OnPendingInventoryChanged;
			PlayerInventoryModel.PendingInventoryItemRemoved += OnPendingInventoryChanged;
			TraderEventModel.EventData.EventsUpdated += OnEventsUpdated;
		}

		public static event Action TraderEventsUpdated;

		public static void Initialize(IList<TraderEventData> data)
		{
			TraderEventModel.EventData.SetData(data, LogMessageType.Trader);
		}

		public static void SetTraderInfo(IList<TraderEventPackage> rewardPackages,
			TraderEventPackage finalRewardPackage)
		{
			// Packages are attached only to a current event, but the final reward is stored either
			// way.
			if (TryGetActiveEvent(out var traderEvent))
			{
				traderEvent.Packages = rewardPackages;
			}

			TraderEventModel.FinalRewardPackage = finalRewardPackage;
			TraderEventsUpdated.Dispatch();
		}

		public static TraderEventPackage GetFinalRewardPackage()
		{
			return TraderEventModel.FinalRewardPackage;
		}
		
		private static void OnEventsUpdated()
		{
			if (TryGetActiveEvent(out _))
			{
				TraderInfoServerAction.Send();
			}
			else
			{
				TraderEventsUpdated.Dispatch();
			}
		}
		
		public static bool TryGetActiveEvent(out TraderEventData traderEventData)
		{
			return TraderEventModel.EventData.TryGetCurrentEvent(out traderEventData);
		}

		public static bool TryGetScheduleEvent(out TraderEventData traderEventData)
		{
			return TraderEventModel.EventData.TryGetUpcomingEvent(out traderEventData);
		}

		public static bool IsRestricted(TraderEventData data)
		{
			// Returns true for null data, a player level below RequiredLevel, or a restricted
			// feature. The ?. and ?? operators keep the level test from dereferencing null.
			return PlayerService.MyPlayer.Level < (data?.RequiredLevel ?? 0) || data == null ||
			       FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.TraderEvent);
		}

		private static void OnPendingInventoryChanged(PendingInventoryItem inventoryItem)
		{
			if (inventoryItem.Type == PendingInventoryType.TraderEveentFulfilled)
			{
				var finalPackage = TraderEventModel.FinalRewardPackage;
				// The final package counts as purchased once nothing of this type is still
				// pending.
				finalPackage.isPurchased = PendingInventoryService.GetPendingItemsByType(PendingInventoryType.TraderEveentFulfilled).Count <= 0;
				TraderEventModel.FinalRewardPackage = finalPackage;

				TraderEventsUpdated.Dispatch();
			}
		}
	}
}
