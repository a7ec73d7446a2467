/*
 * Plain data record for one outskirt discount event, built by OutskirtDiscountEventBuilder and
 * stored in OutskirtsModel.EventData.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class OutskirtDiscountEventData : IFarmEventData, IFarmEventTime
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public FarmEventsType Type { get; set; }
        public int RequiredLevel { get; set; }
        public ProgressTime TimeUntilStart { get; set; }
        public ProgressTime RemainingRunningTime { get; set; }
        public difficultyLevelType Level { get; set; }
        public buffType[] BuffTypes { get; set; }
        /// <summary>
        /// Computed by the builder as 1 minus the effect of the last event buff on 1.0.
        /// </summary>
        public double Discount { get; set; }
        public int TargetID { get; set; }

        public override string ToString()
        {
            // Reads RemainingTime from both ProgressTime properties, so both must be set before
            // this is called.
            return string.Format("Id={0}, Type={1}, TimeUntilStart={2}, RemainingTime={3},", Id, Type, TimeUntilStart.RemainingTime, RemainingRunningTime.RemainingTime);
        }
    }
}
