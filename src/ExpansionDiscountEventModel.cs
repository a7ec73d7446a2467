/*
 * Holds the expansion discount events and reports which one is running or which one starts next.
 * SetEvents replaces the whole array and then dispatches an event at once. It sends
 * DiscountEventStarted with the first running event, or DiscountEventEnded when none is running,
 * so listeners get one of the two on every call, even if nothing changed.
 */
namespace PELSALIA.AoK
{
    public static class ExpansionDiscountEventModel
    {
        /// <summary>
        /// This stays null until SetEvents is called. Every getter returns null then, and
        /// GetAllEvents returns this same array reference.
        /// </summary>
        private static ExpansionDiscountEventData[] discountEvents;

        public static event System.Action<ExpansionDiscountEventData> DiscountEventStarted;
        public static event System.Action DiscountEventEnded;

        public static void SetEvents(ExpansionDiscountEventData[] events)
        {
            discountEvents = events;

            var currentDiscount = GetActiveEventData();
            if (currentDiscount != null)
            {
                DiscountEventStarted.Dispatch(currentDiscount);
            }
            else
            {
                DiscountEventEnded.Dispatch();
            }
        }

        public static ExpansionDiscountEventData GetActiveEventData()
        {
            if (discountEvents == null)
            {
                return null;
            }

            // The first running entry in array order is returned, even if more than one is
            // running.
            foreach (var expansionDiscountEvent in discountEvents)
            {
                if (expansionDiscountEvent.IsRunning)
                {
                    return expansionDiscountEvent;
                }
            }

            return null;
        }

        public static ExpansionDiscountEventData[] GetAllEvents()
        {
            return discountEvents;
        }

        /// <summary>
        /// Find upcoming event and return it.
        /// </summary>
        public static ExpansionDiscountEventData GetUpcomingEvent()
        {
            if (discountEvents == null)
            {
                return null;
            }

            foreach (var expansionDiscountEvent in discountEvents)
            {
                // An event counts as upcoming when it has not started and its StartTimestamp lies
                // after RealTimeSinceStartup. The first match in array order is returned, which is
                // not necessarily the soonest.
                if (expansionDiscountEvent != null && !expansionDiscountEvent.IsRunning &&
                    expansionDiscountEvent.StartTimestamp > TimeUtil.RealTimeSinceStartup)
                {
                    return expansionDiscountEvent;
                }
            }

            return null;
        }
    }
}
