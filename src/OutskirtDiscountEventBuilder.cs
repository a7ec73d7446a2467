/*
 * Builds discount event data from a server event parameter: it reads the farm event's balancing
 * entry, picks the difficulty level equal to the server's maximum difficulty, and turns the event
 * buffs into a discount fraction. If no level matches, a warning is logged and null is returned,
 * after the buff lookups have already run.
 */
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public static class OutskirtDiscountEventBuilder
    {
        public static OutskirtDiscountEventData Build(EventParam param)
        {
            var farmEventType = BalancingDataService.GetBalancingData<farmEventType> (param.TypeId);
            difficultyLevelType levelBalancingData = null;
            // The first entry whose level equals MaxDifficulty wins; with no match the method ends
            // at the warning below.
            foreach (var difficultyLevel in farmEventType.difficultyLevel)
            {
                if (difficultyLevel.level == param.MaxDifficulty)
                {
                    levelBalancingData = difficultyLevel;
                    break;
                }
            }
            var eventBuffTypes = farmEventType.eventBuff;
            var discount = 0.0;
            buffType[] typeBuffData = null;
            if (eventBuffTypes != null)
            {
                typeBuffData = new buffType[eventBuffTypes.Length];
                for (int i = 0; i < eventBuffTypes.Length; i++)
                {
                    var buffBalancingData = BalancingDataService.GetBalancingData<buffType>(eventBuffTypes[i].buffID);
                    var buff = GameBuff.Create(buffBalancingData.factorMultiplication, buffBalancingData.factorAddition, buffBalancingData.addition,
                        buffBalancingData.onTop, buffBalancingData.factorAdditionMultiplication, buffBalancingData.factorAdditionMultiplicationTarget);
                    // A buff that turns 1.0 into 0.8 gives a discount of 0.2. Each pass overwrites
                    // discount, so the result comes from the last buff in eventBuff.
                    discount = 1.0 - buff.ApplyTo(1.0);
                    buff.ReturnToPool();

                    typeBuffData[i] = buffBalancingData;
                }
            }

            if (levelBalancingData != null)
            {
                return new OutskirtDiscountEventData
                {
                    Id = param.EventId,
                    Name = farmEventType.name,
                    Type = (FarmEventsType)param.TypeId,
                    TargetID = farmEventType.targetId,
                    RequiredLevel = farmEventType.requPlayerLevelSpecified ? farmEventType.requPlayerLevel : 0,
                    TimeUntilStart = new ProgressTime(param.StartTime, param.StartTime),
                    RemainingRunningTime = GetCurrentDuration(param),
                    Level = levelBalancingData,
                    Discount = discount,
                    BuffTypes = typeBuffData
                };
            }
            GGLog.LogWarning("Could not get difficulty data! Server sent max difficulty level: " + param.MaxDifficulty, LogMessageType.OutskirtDiscount);
            return null;
        }

        private static ProgressTime GetCurrentDuration(EventParam eventParam)
        {
            // A StartTime of zero or below means the event is running: Duration 3600 and StartTime
            // -600 leave 3000 of 3600. Otherwise the full Duration remains.
            return eventParam.StartTime <= 0 ? new ProgressTime(eventParam.Duration + eventParam.StartTime, eventParam.Duration) : new ProgressTime(eventParam.Duration, eventParam.Duration);
        }
    }
}
