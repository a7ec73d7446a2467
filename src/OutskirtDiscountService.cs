/*
 * Exposes the outskirt discount events kept in OutskirtsModel.EventData and raises
 * DiscountEventsUpdated whenever those events change. Initialize hands new data to the model and
 * subscribes to player level changes only while some event is restricted, so that a level-up can
 * lift the restriction and trigger a refresh; OnPlayerLevelChanged unsubscribes again once no
 * stored event is restricted.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public static class OutskirtDiscountService
    {
        public static event Action DiscountEventsUpdated;

        static OutskirtDiscountService()
        {
            OutskirtsModel.EventData.EventsUpdated += OnEventsUpdated;
        }

        public static void Initialize(IList<OutskirtDiscountEventData> data)
        {
            OutskirtsModel.EventData.SetData(data, LogMessageType.OutskirtDiscount);
            // Removing the handler first keeps it from being attached twice when Initialize runs
            // again; a null list skips the loop because the null-conditional count makes the
            // comparison false.
            PlayerService.MyPlayerLevelChanged -= OnPlayerLevelChanged;
            for (var i = 0; i < data?.Count; i++)
            {
                if (IsRestricted(data[i]))
                {
                    PlayerService.MyPlayerLevelChanged += OnPlayerLevelChanged;
                    break;
                }
            }
        }

        public static bool TryGetActiveEvent(out OutskirtDiscountEventData eventData)
        {
            return OutskirtsModel.EventData.TryGetCurrentEvent(out eventData);
        }

        public static bool TryGetScheduleEvent(out OutskirtDiscountEventData eventData)
        {
            return OutskirtsModel.EventData.TryGetUpcomingEvent(out eventData);
        }

        public static bool IsRestricted(OutskirtDiscountEventData eventData)
        {
            // A null event counts as restricted; otherwise the player must have reached
            // RequiredLevel and the feature must not be restricted.
            return PlayerService.MyPlayer.Level < (eventData?.RequiredLevel ?? 0) || eventData == null || FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.OutskirtDiscount);
        }

        private static void OnEventsUpdated()
        {
            DiscountEventsUpdated.Dispatch();
        }

        private static void OnPlayerLevelChanged(int newLevel)
        {
            // Listeners are notified before the check, so a level-up refreshes the discount state
            // even on the call that unsubscribes.
            DiscountEventsUpdated.Dispatch();
            if (OutskirtsModel.EventData.TryGetEvents(out var events))
            {
                for (int i = 0; i < events.Count; i++)
                {
                    if (IsRestricted(events[i]))
                    {
                        return;
                    }
                }
            }
            PlayerService.MyPlayerLevelChanged -= OnPlayerLevelChanged;
        }
    }
}
