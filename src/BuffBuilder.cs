/*
 * Turns buff descriptions into runtime buff objects. Build copies a server BuffParam into a
 * BuffData. CreateHappinessRawBuff makes the bare per-farm buff that BuffService later fills with
 * happiness values. CreateGameBuffFromBuffId builds a GameBuff straight from the balancing entry
 * for a buff id. A BuffData is set up in two steps, the constructor for identity and expiry and
 * SetValues for the modifiers, and Build performs both.
 */
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public static class BuffBuilder
    {
        public static BuffData Build(BuffParam buffParams)
        {
            // Both the constructor and SetValues receive RemainingTime, and each turns it into an
            // end timestamp from the current time, so the later SetValues call sets the final
            // expiry.
            var buffData = new BuffData(buffParams.Id,
                                        buffParams.Context,
                                        buffParams.Hierarchy,
                                        buffParams.HierarchyId,
                                        buffParams.Target,
                                        buffParams.TargetId,
                                        buffParams.TypeId,
                                        buffParams.RemainingTime);

            buffData.SetValues(buffParams.FactorMultiplication,
                               buffParams.FactorAddition,
                               buffParams.Addition,
                               buffParams.OnTop,
                               buffParams.RemainingTime,
                               buffParams.FactorAdditionMultiplication,
                               buffParams.FactorAdditionMultiplicationTarget);

            return buffData;
        }


        public static BuffData CreateHappinessRawBuff(int id, int farmId)
        {
            // Identity only: farmId becomes the hierarchy id, the target id and type id are 0, and
            // remaining time 0 leaves the buff without a time limit. The modifiers stay at their
            // property defaults until SetValues runs.
            return new BuffData(id,
                                BuffContextType.Production,
                                BuffHierarchyType.Farm,
                                farmId,
                                BuffTargetType.Cost,
                                0,
                                0,
                                0);
        }


        public static GameBuff CreateGameBuffFromBuffId(int buffId)
        {
            // Only the six modifier fields of the balancing entry reach the GameBuff; no context,
            // hierarchy or time data is carried over.
            var buffType = BalancingDataService.GetBalancingData<buffType>(buffId);

            return GameBuff.Create(buffType.factorMultiplication,
                                   buffType.factorAddition,
                                   buffType.addition,
                                   buffType.onTop,
                                   buffType.factorAdditionMultiplication,
                                   buffType.factorAdditionMultiplicationTarget);
        }
    }
}
