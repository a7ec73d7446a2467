/*
 * Turns a server EventParam into PurchasePointEventData by joining it with balancing data for the
 * event type and the chosen difficulty level. The remaining running time is cut by a buffer
 * constant from the balancing data.
 */
using System;
using PELSALIA.AoK.Generated.Protobuf;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK {
    public static class PurchasePointEventBuilder {
        /// <summary>
        /// Picks the first difficulty level whose level equals MaxDifficulty. With no match it logs
        /// a warning and returns null, which PurchasePointEventModel.Initialize drops. Points is
        /// not set here and starts at 0.
        /// </summary>
        public static PurchasePointEventData Build(EventParam param) {
            farmEventType farmEvent = BalancingDataService.GetBalancingData<farmEventType>(param.TypeId);
            difficultyLevelType levelType = null;
            foreach(difficultyLevelType tmpLevelType in farmEvent.difficultyLevel) {
                if(tmpLevelType.level == param.MaxDifficulty) {
                    levelType = tmpLevelType;
                    break;
                }
            }

            if(levelType != null) {
                PurchasePointEventData data = new PurchasePointEventData {
                    Id = param.EventId,
                    Name = farmEvent.name,
                    Type = (FarmEventsType) param.TypeId,
                    RequiredLevel = farmEvent.requPlayerLevelSpecified ? farmEvent.requPlayerLevel : 0,
                    TimeUntilStart = new ProgressTime(param.StartTime, param.StartTime),
                    RemainingRunningTime = GetCurrentDuration(param),
                    PointRewardId = param.RewardId,
                    Level = levelType,
                };

                return data;
            }

            GGLog.LogWarning("Could not get difficulty data! Server sent max difficulty level: " + param.MaxDifficulty, LogMessageType.PurchasePoint);
            return null;
        }
        
        /// <summary>
        /// Both branches subtract purchasePointsEventBufferTime and keep Duration as the total. A
        /// zero or negative StartTime is also added to Duration: Duration 3600, StartTime -600 and
        /// buffer 60 give 2940; StartTime 300 gives 3540.
        /// </summary>
        private static ProgressTime GetCurrentDuration(EventParam eventParam) {
            return eventParam.StartTime <= 0
                ? new ProgressTime(eventParam.Duration + eventParam.StartTime - BalancingDataService.Constants.purchasePointsEventBufferTime, eventParam.Duration)
                : new ProgressTime(eventParam.Duration - BalancingDataService.Constants.purchasePointsEventBufferTime, eventParam.Duration);
        }
    }

    public class PurchasePointEventData : IFarmEventData, IFarmEventTime {
        public int Id { get; set; }
        public string Name { get; set; }
        public FarmEventsType Type { get; set; }
        public int RequiredLevel { get; set; }
        public ProgressTime RemainingRunningTime { get; set; }
        public difficultyLevelType Level { get; set; }
        public long Points { get; set; }
        public int PointRewardId { get; set; }
        /// <summary>
        /// Both flags need the start countdown complete; they differ only in whether the running
        /// time is complete too.
        /// </summary>
        public bool IsActive => this.TimeUntilStart.IsComplete && !this.RemainingRunningTime.IsComplete;
        public bool HasEnded => this.TimeUntilStart.IsComplete && this.RemainingRunningTime.IsComplete;
        
        private ProgressTime timeUntilStart;
        public ProgressTime TimeUntilStart {
            get { return this.timeUntilStart; }
            set {
                this.timeUntilStart = value;
                // HasBeenStarted records whether the start was already complete when assigned and
                // does not follow the clock afterwards; PurchasePointEventModel uses it to find
                // events that started after they were built.
                this.HasBeenStarted = this.timeUntilStart.IsComplete;
            }
        }
        public bool HasBeenStarted { get; private set; }

        public override string ToString() {
            return string.Format("Id={0}, Type={1}, TimeUntilStart={2}, RemainingTime={3}, PointRewardId={4}, Points={5}",
                                 Id, Type, TimeUntilStart.RemainingTime, RemainingRunningTime.RemainingTime, PointRewardId, Points);
        }
    }
}
