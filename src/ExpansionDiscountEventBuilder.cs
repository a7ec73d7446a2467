/*
 * Builds ExpansionDiscountEventData from a server EventParam. It turns the relative start time and
 * duration into absolute RealTimeSinceStartup timestamps and reads the unlock level and buffs from
 * the event's balancing data. It also derives the largest discount among those buffs for display.
 */
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public static class ExpansionDiscountEventBuilder
    {
        public static ExpansionDiscountEventData Build(EventParam param)
        {
            farmEventType balancingFarmEventData = BalancingDataService.GetBalancingData<farmEventType>(param.TypeId);

            // StartTime is an offset from now. With now at 1000, a StartTime of -60 and a Duration
            // of 600, the event starts at 940 and ends at 1540.
            float now = TimeUtil.RealTimeSinceStartup;
            var eventData = new ExpansionDiscountEventData
            {
                EventId = param.EventId,
                StartTimestamp = param.StartTime + now,
            };

            eventData.EndTimestamp = eventData.StartTimestamp + param.Duration;

            eventBuffType[] buffEvents = balancingFarmEventData?.eventBuff;

            if (balancingFarmEventData?.difficultyLevel != null &&
                balancingFarmEventData.difficultyLevel.Length > 0)
            {
                // Only the unlock value of the first difficulty level is used.
                eventData.UnlockLevel = balancingFarmEventData.difficultyLevel[0].addPlayerlevelUnlock;
            }

            //Check all buff types and find the highest discount
            if (buffEvents != null)
            {
                eventData.buffTypes = new buffType[buffEvents.Length];
                for (int i = 0; i < buffEvents.Length; ++i)
                {
                    buffType buffTypeData = BalancingDataService.GetBalancingData<buffType>(buffEvents[i].buffID);

                    //Init Game Buffs so that we can take their multiplier value
                    GameBuff buff = GameBuff.Create(buffTypeData.factorMultiplication,
                                                    buffTypeData.factorAddition, buffTypeData.addition,
                                                    buffTypeData.onTop, buffTypeData.factorAdditionMultiplication,
                                                    (double)
                                                    buffTypeData.factorAdditionMultiplicationTarget);

                    //Get the multiply and add variables so that we can return them and return our game buff object
                    double beforeBuffTime = 1d;
                    // Applying the buff to 1 gives the remaining price fraction, so a buff that
                    // turns 1 into 0.8 yields a discount of 0.2. The largest discount across all
                    // buffs is kept.
                    double afterBuffTime = buff.ApplyTo(beforeBuffTime);
                    double discount = 1d - afterBuffTime;
                    // The buff goes back to the pool once its value is read, so it must not be
                    // used after this point.
                    buff.ReturnToPool();

                    eventData.shownDiscount = System.Math.Max(eventData.shownDiscount, discount);
                    eventData.buffTypes[i] = buffTypeData;
                }
            }

            return eventData;
        }
    }
}
