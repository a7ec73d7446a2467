using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Service which provides purchase point events data and the events itself
    /// </summary>
    public static class PurchasePointEventService
    {
        public static event Action<PurchasePointEventData> PurchasePointEventUpdated;

        public static event Action AllPurchasePointEventsUpdated;

        public static event Action<PurchasePointEventData> PurchasePointEventEnd;

        private static readonly DefaultTimer updateTimer;
        
        static PurchasePointEventService()
        {
            PurchasePointEventModel.PurchasePointEventUpdated += OnPurchasePointEventUpdated;
            PurchasePointEventModel.AllPurchasePointEventsUpdated += OnAllPurchasePointEventsUpdated;
            PurchasePointEventModel.PurchasePointEventEnd += OnPurchasePointEventEnd;
            FarmService.ClearAllData += OnClearAllData;

            // The timer starts with a zero end time; it is rearmed each time all events are
            // updated, using the model's shortest update time.
            updateTimer = new DefaultTimer("Purchase Point Event", 0f, UpdatePointEvent);
        }

        /// <summary>
        /// Called from server when he sends the event meta data
        /// </summary>
        /// <param name="data"></param>
        public static void Initialize(IList<PurchasePointEventData> data)
        {
            PurchasePointEventModel.Initialize(data);
        }

        private static void OnPurchasePointEventUpdated(PurchasePointEventData data)
        {
            UpdatePurchasePointEvent();
            PurchasePointEventUpdated.Dispatch(data);
        }

        private static void OnAllPurchasePointEventsUpdated()
        {
            // Rearming the timer here keeps the event list refreshed at the next point where any
            // event may start or end.
            updateTimer.UpdateEndTimeStamp(TimeUtil.RealTimeSinceStartup + PurchasePointEventModel.ShortestUpdateTime);
            AllPurchasePointEventsUpdated.Dispatch();
        }

        private static void OnPurchasePointEventEnd(PurchasePointEventData data)
        {
            //close dialog to prevent the update of event end time 
            UIService.CloseDialog(Generated.ScreenIdentifierType.PurchasePointEventDialogIdentifier);
            PurchasePointEventEnd.Dispatch(data);
        }

        private static void UpdatePointEvent()
        {
            PurchasePointEventModel.UpdateCurrentEvents();
        }

        /// <summary>
        /// Gets the current running Event, null if there is not event running
        /// </summary>
        /// <returns></returns>
        public static PurchasePointEventData GetCurrentPurchasePointEvent(FarmEventsType type)
        {
            return PurchasePointEventModel.GetCurrentPurchasePointEvent(type);
        }
        
        public static List<PurchasePointEventData> GetAllPurchasePointEvents()
        {
            return PurchasePointEventModel.GetAllPurchasePointEvents();
        }

        private static void UpdatePurchasePointEvent()
        {
            PurchasePointEventModel.UpdateCurrentEvents();
        }

        /// <summary>
        /// Called when the Points of the Event change
        /// </summary>
        /// <param name="purchasePointEventId"></param>
        /// <param name="newPoints"></param>
        public static void UpdatePoints(int purchasePointEventId, long newPoints)
        {
            PurchasePointEventModel.UpdatePoints(purchasePointEventId, newPoints);
        }

        public static bool IsRestricted(PurchasePointEventData purchaseEventData)
        {
            // A null event counts as restricted, and the null-conditional keeps the level check
            // from throwing, since the null test comes after it in the expression.
            return PlayerService.MyPlayer.Level < (purchaseEventData?.RequiredLevel ?? 0)
                   || purchaseEventData == null
                   || FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.PurchasePointEvent);
        }

        private static void OnClearAllData()
        {
            PurchasePointEventModel.ClearAllEvents();
        }

        /// <summary>
        /// Returns false if there isn't a running event
        /// </summary>
        public static bool TryGetActiveEvent(out PurchasePointEventData activeEvent)
        {
            activeEvent = GetCurrentPurchasePointEvent(FarmEventsType.PurchasePoints);
            return activeEvent != null;
        }

        /// <summary>
        /// Returns false if there is no current or scheduled event 
        /// </summary>
        public static bool TryGetScheduleEvent(out PurchasePointEventData scheduleEvent)
        {
            // This can report an event that is already running as well as one that is scheduled.
            return PurchasePointEventModel.TryGetUpcomingPurchasePointEvent(out scheduleEvent);
        }
    }
}
