/*
 * Holds one expansion discount event as absolute times on the RealTimeSinceStartup clock, along
 * with the buff data and the largest discount computed in advance.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class ExpansionDiscountEventData
    {
        public int EventId;

        //Script timestamps
        public float StartTimestamp;
        public float EndTimestamp;

        //SO values
        public int UnlockLevel;
        public buffType[] buffTypes;
        public double shownDiscount;

        /// <summary>
        /// Is event created and is ongoing?
        /// </summary>
        public bool IsRunning => EventId > 0
                                 && EndTimestamp > TimeUtil.RealTimeSinceStartup
                                 && StartTimestamp <= TimeUtil.RealTimeSinceStartup;

        /// <summary>
        /// Times are shown relative to now, so they turn negative once the start or end has passed.
        /// </summary>
        public override string ToString()
        {
            float now = TimeUtil.RealTimeSinceStartup;
            return $"Expansion Discount Event Data: Id = {EventId}, " +
                   $"TimeUntilStart = {StartTimestamp - now}, RemainingTime = {EndTimestamp - now}";
        }
    }
}
