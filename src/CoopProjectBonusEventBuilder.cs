/*
 * Turns a server EventParam into CoopProjectBonusEventData, but only when the event's balancing
 * data has a difficulty level equal to param.MaxDifficulty. Otherwise it logs a warning and
 * returns null.
 */
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public static class CoopProjectBonusEventBuilder
    {
        public static CoopProjectBonusEventData Build(EventParam param)
        {
            farmEventType farmEventType = BalancingDataService.GetBalancingData<farmEventType>(param.TypeId);

            difficultyLevelType difficultyData = null;

            foreach (difficultyLevelType dataType in farmEventType.difficultyLevel)
            {
                // Only the presence of a matching level is checked; none of its data goes into the
                // result.
                if (dataType.level == param.MaxDifficulty)
                {
                    difficultyData = dataType;
                    break;
                }
            }

            if (difficultyData != null)
            {
                var eventData = new CoopProjectBonusEventData
                {
                    Id = param.EventId,
                    Type = (FarmEventsType)param.TypeId,
                    TimeUntilStart = new ProgressTime(param.StartTime, param.StartTime),
                    RemainingRunningTime = GetCurrentDuration(param),
                    ProjectTypeId = param.RewardId,
                };

                return eventData;
            }

            GGLog.LogWarning("Could not get difficulty data! Server sent max difficulty level: " + param.MaxDifficulty, LogMessageType.CoopProjectBonus);
            return null;
        }

        private static ProgressTime GetCurrentDuration(EventParam eventParam)
        {
            // A positive StartTime leaves the full duration; otherwise the non-positive StartTime
            // is added. For example, a Duration of 3600 and a StartTime of -600 give 3000 as the
            // first value, with 3600 as the second.
            if (eventParam.StartTime > 0)
            {
                return new ProgressTime(eventParam.Duration, eventParam.Duration);
            }

            return new ProgressTime(eventParam.Duration + eventParam.StartTime, eventParam.Duration);
        }
    }
}
