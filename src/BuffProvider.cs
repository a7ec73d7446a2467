/*
 * Offers game-specific helpers that turn base values into buffed values by asking BuffService for
 * the combined buffs of a fixed context, hierarchy and target. Several helpers apply
 * alliance-level project or trade buffs, while the XP and truck helpers query farm or player buffs
 * for a farm type. GetProjectXP adds the player's alliance bonus on top of a per-project coop
 * event boost. GetOutskirtCosts applies an active discount event to copies of a building's costs.
 * GameBuff instances made here with GameBuff.Create are returned to the pool once applied.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace PELSALIA.AoK
{
    public static class BuffProvider
    {
        /// <summary>
        /// Coop improvement id whose current level names the timed project XP buff.
        /// </summary>
        private const int kTimedBuffImprovementId = 1;


        private static double GetProjectXP(double originalValue)
        {
            // Caching is on by default, so repeated calls reuse the combined buff until
            // BuffModel.Version changes.
            var projectXp = BuffService.ApplyGameBuff(BuffContextType.Project,
                                                      BuffHierarchyType.Alliance,
                                                      FarmsType.None,
                                                      BuffTargetType.Xp,
                                                      originalValue);

            return projectXp;
        }


        /// <summary>
        /// Get experience points for a projectId.
        /// </summary>
        public static double GetProjectXP(double originalValue, int projectId)
        {
            // The player bonus and the coop event boost are both measured against the unbuffed
            // value and then added, not chained. If player buffs turn 100 into 120 and the boost
            // turns 100 into 150, the result is 150 + 20 = 170; without a boost it is 100 + 20 =
            // 120.
            var playerProjectXpBonus = GetProjectXP(originalValue) - originalValue;
            var coopBonusApplied     = originalValue;

            //This buff is applied like this because it is a special event boost which applies only on specific project id
            if (CoopProjectBonusEventService.TryGetCoopProjectBoost(projectId, out var coopBonus))
            {
                // An unspecified multiplication factor falls back to 1, the same default SetValues
                // uses for FactorMultiplication.
                var gameBuff = GameBuff.Create(coopBonus.factorMultiplicationSpecified ? coopBonus.factorMultiplication : 1,
                                               coopBonus.factorAddition,
                                               coopBonus.addition,
                                               coopBonus.onTop,
                                               coopBonus.factorAdditionMultiplication,
                                               coopBonus.factorAdditionMultiplicationTarget);

                coopBonusApplied = gameBuff.ApplyTo(originalValue);
                gameBuff.ReturnToPool();
            }

            var totalBoosted = coopBonusApplied + playerProjectXpBonus;


            return totalBoosted;
        }



        /// <summary>
        /// Applies buffs from the active <see cref="OutskirtDiscountEventData"/> to the provided building costs when the target building matches the event data.
        /// </summary>
        [SuppressMessage("ReSharper", "ReturnTypeCanBeEnumerable.Global")]
        public static costType[] GetOutskirtCosts(int buildingId, costType[] currentCosts)
        {
            // If there are no costs or no costTypes in the list, just return the original.
            if (currentCosts == null || currentCosts.Length <= 0)
            {
                // Null or empty input comes back as the same reference.
                return currentCosts;
            }

            // Verify the event is applicable before continuing.
            if (OutskirtDiscountService.TryGetActiveEvent(out var eventData) && eventData.TargetID == buildingId)
            {
                // Deep copy of the cost types, so we don't need to care about any caching so far.
                var discountedCosts = new costType[currentCosts.Length];
                // Copies are made field by field, so the discount never changes the caller's array
                // or its cost objects. The copy is only made when the event targets this building;
                // otherwise the original array is returned.
                for (var i = 0; i < discountedCosts.Length; i++)
                {
                    var cost = currentCosts[i];
                    discountedCosts[i] = new costType
                                         {
                                             type = cost.type,
                                             amount = cost.amount,
                                             amountSpecified = cost.amountSpecified,
                                             resourceId = cost.resourceId,
                                             resourceIdSpecified = cost.resourceIdSpecified,
                                         };
                }

                // Apply all the buff types, this should be only RESOURCECOST but we don't want to restrict this at the time.
                if (eventData.BuffTypes != null)
                foreach (var buffType in eventData.BuffTypes)
                {
                    // Buffs run in list order, and each one works on the amounts the previous one
                    // produced, so several event buffs compound.
                    var gameBuff = GameBuff.Create(buffType.factorMultiplication,
                                                   buffType.factorAddition,
                                                   buffType.addition,
                                                   buffType.onTop,
                                                   buffType.factorAdditionMultiplication,
                                                   buffType.factorAdditionMultiplicationTarget);

                    // The "amount" field is what will display the costs in both the building placement popup as well as when buying.
                    // Other fields are used to determine costs at a resource-by-resource level.
                    for (var i = 0; i < discountedCosts.Length; i++)
                    {
                        // Only amount changes; resource ids and their specified flags keep the
                        // copied values.
                        discountedCosts[i].amount = gameBuff.ApplyTo(discountedCosts[i].amount);
                    }

                    gameBuff.ReturnToPool();
                }

                return discountedCosts;
            }

            return currentCosts;
        }


        /// <summary>
        /// Returns the BuffData which belongs to the only time buff of buildingType = kTimedBuffImprovementId and coop = PlayerCoopId
        /// </summary>
        public static BuffData GetProjectXpTimedBuffData()
        {
            // The lookup runs from the balancing entry for improvement 1, to this coop's level of
            // it, to that level's balancing entry, and finally to the active buff with the level's
            // buff type id.
            var coopImprovementBalancingData = BalancingDataService.GetBalancingData<coopImprovementType>(kTimedBuffImprovementId);
            var improvementLevel = CoopService.GetImprovementLevel(CoopService.MyCoopId, kTimedBuffImprovementId);
            var levelType = coopImprovementBalancingData.GetLevelType(improvementLevel);

            return BuffService.GetBuffDataByTypeId(levelType.buffId);
        }

        public static double GetProjectTime(double originalValue)
        {
            // Alliance project buffs aimed at time are applied to the given duration.
            var projectTime = BuffService.ApplyGameBuff(BuffContextType.Project,
                                                        BuffHierarchyType.Alliance,
                                                        FarmsType.None,
                                                        BuffTargetType.Time,
                                                        originalValue);

            return projectTime;
        }


        public static double GetDollarToFund()
        {
            // The per-dollar constant from balancing data is the base value. 74 is passed as the
            // target effect id, so only revenue buffs with that id or with id 0 apply.
            var projectTime = BuffService.ApplyGameBuff(BuffContextType.Trade,
                                                        BuffHierarchyType.Alliance,
                                                        FarmsType.None,
                                                        BuffTargetType.Revenue,
                                                        BalancingDataService.Constants.coopFundsPerDollarStack, 74);

            return projectTime;
        }


        public static double GetGoldToFund()
        {
            // Works like GetDollarToFund but starts from the per-gold constant.
            var projectTime = BuffService.ApplyGameBuff(BuffContextType.Trade,
                                                        BuffHierarchyType.Alliance,
                                                        FarmsType.None,
                                                        BuffTargetType.Revenue,
                                                        BalancingDataService.Constants.coopFundsPerGoldStack, 74);

            return projectTime;
        }


        public static double GetProjectLoyaltyPointBonus(double originalValue)
        {
            // Uses target effect id 23, so only product buffs carrying that id or id 0 count.
            var projectTime = BuffService.ApplyGameBuff(BuffContextType.Project,
                                                        BuffHierarchyType.Alliance,
                                                        FarmsType.None,
                                                        BuffTargetType.Product,
                                                        originalValue,
                                                        23);

            return projectTime;
        }


        public static int GetPlayerXpProductionBonusAmount(int originalValue, FarmsType farmType)
        {
            // Only the bonus is returned: for example, 50 buffed to 60 yields 10.
            var gameBuff = BuffService.GetGameBuff(BuffContextType.Production,
                                                   BuffHierarchyType.Farm,
                                                   farmType,
                                                   BuffTargetType.Xp,
                                                   cachingOn:true);


            return gameBuff.ApplyTo(originalValue) - originalValue;
        }


        public static int GetMarketTruckDuration(int originalValue, FarmsType farmType)
        {
            // The literal 1 lands in targetEffectId, which limits the result to contract time
            // buffs with target id 1 or 0. The full buffed duration is returned, not the
            // difference.
            var gameBuff = BuffService.GetGameBuff(BuffContextType.Contract,
                                                   BuffHierarchyType.Player,
                                                   farmType,
                                                   BuffTargetType.Time,
                                                   1);


            return gameBuff.ApplyTo(originalValue);
        }
    }
}
