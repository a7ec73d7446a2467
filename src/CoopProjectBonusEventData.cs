/*
 * Holds one coop project bonus event: its id, its type, its start countdown, its running time and
 * the coop project type that gets the bonus.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class CoopProjectBonusEventData : IFarmEventTime
    {
        public int Id { get; set; }

        /// <summary>
        /// The getter is private, so outside code can set Type but only ToString reads it.
        /// </summary>
        public FarmEventsType Type { private get; set; }

        public ProgressTime RemainingRunningTime { get; set; }

        public int ProjectTypeId { get; set; }

        public ProgressTime TimeUntilStart { get; set; }

        public override string ToString()
        {
            return $"Id={Id}, " +
                 $"Type={Type}, " +
                 $"TimeUntilStart={TimeUntilStart.RemainingTime}, " +
                 $"RemainingTime={RemainingRunningTime.RemainingTime}, " +
                 $"ProjectTypeId={ProjectTypeId}" ;
        }
    }
}
