/*
 * Fronts the buff store in BuffModel: it adds, updates and removes buffs, works out which stored
 * buffs apply to a request, and caches the combined GameBuff. One GenericTimer watches the
 * time-limited buff that ends first and removes it when it fires, after which the next earliest
 * buff is taken from the model. A synthetic happiness buff per farm type is rebuilt from farm
 * happiness whenever happiness, the current farm or a happiness-related buff changes. The static
 * constructor wires these model events, and Initialize exists only to trigger it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace PELSALIA.AoK
{
    public static class BuffService
    {
        /// <summary>
        /// Base for the happiness buff ids. The farm type value is subtracted, so farm type 3 gets
        /// buff id -103 and each farm type has its own buff.
        /// </summary>
        private const int kHappinessBuffId = -100;

        public const int kExpansionSaleBuffId = -200_000;


        /// <summary>
        /// Tracks one timed buff at a time. Its parameter is that buff's id, which is handed to
        /// OnTimedBuffEnded.
        /// </summary>
        private static readonly GenericTimer<int> timedBuffTimer;

        public static event Action<int> BuffChanged;


        static BuffService()
        {

            timedBuffTimer = new GenericTimer<int>("TimedBuffTimer", 0, OnTimedBuffEnded, -1);

            // Model events keep the happiness buff and the GameBuff cache current; building
            // changes only clear cache entries.
            BuffModel.BuffChanged += OnBuffChanged;
            FarmModel.HappinessUpdated += OnHappinessChanged;
            FarmModel.CurrentFarmSwitched += OnFarmSwitched;
            BuildingGroundModel.BuildingRemoved += OnBuildingRemoved;
            BuildingGroundModel.BuildingsOverwritten += OnBuildingsOverwritten;
            BuildingGroundModel.BuildingLevelChanged += OnBuildingLevelChanged;
        }


        /// <summary>
        /// Runs the static constructor, so the happiness buff follows the farm from its first info on.
        /// </summary>
        public static void Initialize()
        {
        }


        public static bool IsBuffAffectingHappiness(int buffTypeId)
        {
            // Type ids 22 through 28 inclusive count. The happiness buff itself uses type id 0, so
            // its own updates never fall in this range.
            return buffTypeId >= 22
                && buffTypeId <= 28;
        }


        private static void OnFarmSwitched(FarmData farmData)
        {
            OnHappinessChanged(farmData);
        }


        private static void OnBuffChanged(int buffTypeId)
        {
            // Happiness is recomputed before the event is forwarded, so BuffChanged listeners
            // already see the updated happiness buff.
            if (IsBuffAffectingHappiness(buffTypeId))
            {
                OnHappinessChanged(FarmService.CurrentFarm);
            }

            BuffChanged.Dispatch(buffTypeId);
        }


        /// <summary>
        /// Returns a new cost type with the buffed amount of the given cost type, never below zero.
        /// </summary>
        public static costType GenerateBuffedCostType(BuffContextType buffContextType,
                                                      BuffHierarchyType buffHierarchyType,
                                                      FarmsType farmsType,
                                                      BuffTargetType buffTargetType,
                                                      costType oldCostType)
        {
            // The resource id doubles as the target effect id, so resource-specific buffs only
            // touch costs of their own resource, while buffs with id 0 touch all costs.
            var gameBuff = GetGameBuff(buffContextType,
                                       buffHierarchyType,
                                       farmsType,
                                       buffTargetType,
                                       oldCostType.resourceId);

            if (gameBuff != null)
            {
                // A new cost object is returned with the amount clamped at zero: 100 with a buff
                // result of -20 becomes 0. The input cost stays unchanged.
                return new costType
                       {
                           amount = Mathf.Max(gameBuff.ApplyTo(oldCostType.amount), 0),
                           amountSpecified = true,
                           resourceId = oldCostType.resourceId,
                           resourceIdSpecified = true,
                           type = oldCostType.type,
                       };
            }

            return oldCostType;
        }


        /// <summary>
        /// Sets a new buff and recalculates the remaining time of the only time limited buff.
        /// </summary>
        public static void SetNewBuff(BuffData buff, bool notifyAboutChange = true)
        {
            // RemainingTime is derived from the stored end time. A buff without a time limit reads
            // zero or less here, which UpdateTimedBuffTimer ignores.
            BuffModel.SetNewBuff(buff, notifyAboutChange);

            UpdateTimedBuffTimer(buff.Id, buff.RemainingTime);
        }


        /// <summary>
        /// Selects whether UpdateWithServerData drops stored buffs that are missing from the
        /// incoming list.
        /// </summary>
        public enum UpdateBuffEnum
        {
            ShouldRemoveOldPlayerBuffs,
            ShouldKeepOldBuffs
        }


        /// <summary>
        /// Removes the buff with the specified buffId, and update the only timed buff.
        /// </summary>
        public static void RemoveBuff(int buffId, bool notifyAboutChange = true)
        {
            // The timer is only retargeted when it was tracking this buff and another timed buff
            // remains. It then takes the buff with the shortest remaining time from the model.
            BuffModel.RemoveBuff(buffId, notifyAboutChange);

            //Update timed buff timer.
            if (timedBuffTimer.GetParameter() == buffId)
            {
                var shortestTimedBuff = BuffModel.GetShortestTimedBuff();
                if (shortestTimedBuff != null)
                {
                    timedBuffTimer.UpdateParameter(shortestTimedBuff.Id);
                    timedBuffTimer.UpdateEndTimeStamp(shortestTimedBuff.EndTimestamp);
                }
            }
        }


        public static void UpdateBuffValues(int buffId,
                                            int typeId = 0,
                                            double factorMultiplication = 1,
                                            double factorAddition = 0,
                                            double addition = 0,
                                            double onTop = 0,
                                            bool notifyAboutChange = true,
                                            int remainingTime = 0,
                                            double factorAdditionMultiplication = 0,
                                            double factorAdditionMultiplicationTarget = 0)
        {
            BuffModel.UpdateBuffValues(buffId,
                                       typeId,
                                       factorMultiplication,
                                       factorAddition,
                                       addition,
                                       onTop,
                                       notifyAboutChange,
                                       remainingTime,
                                       factorAdditionMultiplication,
                                       factorAdditionMultiplicationTarget);

            // The timer update uses the raw remaining time, so 0 leaves the timer as it is.
            UpdateTimedBuffTimer(buffId, remainingTime);
        }


        public static void RemoveBuffs(IList<BuffParam> buffParams)
        {
            // Null or empty lists do nothing. Each removal notifies listeners and may retarget the
            // timer.
            if (buffParams != null && buffParams.Count > 0)
            {
                for (var i = 0; i < buffParams.Count; i++)
                {
                    RemoveBuff(buffParams[i].Id);
                }
            }
        }


        /// <summary>
        /// We need to differentiate if we are updating the blessing list or the buff list.
        /// We dont want to remove the player buffs when we update the blessing list, otherwise, we should remove the previous player buffs
        /// that are not in the new update buff list.
        /// </summary>
        public static void UpdateWithServerData(IList<BuffParam> buffParams, UpdateBuffEnum howToUpdateBuffs)
        {
            // buffParams must not be null. Context, hierarchy and target have no setters on
            // BuffData, so a stored buff whose identity differs is removed silently and rebuilt,
            // while a matching one is updated in place. Only the last entry notifies, and only in
            // ShouldKeepOldBuffs mode: with three entries just index 2 notifies, so listeners hear
            // once per batch.
            for (var i = 0; i < buffParams.Count; i++)
            {
                var buffParam = buffParams[i];
                var oldBuffData = BuffModel.GetBuff(buffParam.Id);
                if (oldBuffData != null)
                {
                    if (oldBuffData.IsSameBuff(buffParam))
                    {
                        BuffModel.UpdateBuffValues(buffParam.Id,
                                                   buffParam.TypeId,
                                                   buffParam.FactorMultiplication,
                                                   buffParam.FactorAddition,
                                                   buffParam.Addition,
                                                   buffParam.OnTop,
                                                   (howToUpdateBuffs == UpdateBuffEnum.ShouldKeepOldBuffs) && (i == buffParams.Count - 1),
                                                   buffParam.RemainingTime,
                                                   buffParam.FactorAdditionMultiplication,
                                                   buffParam.FactorAdditionMultiplicationTarget);

                        UpdateTimedBuffTimer(buffParam.Id, buffParam.RemainingTime);
                    }
                    else
                    {
                        BuffModel.RemoveBuff(oldBuffData.Id, false);
                        BuffModel.SetNewBuff(BuffBuilder.Build(buffParam), (howToUpdateBuffs == UpdateBuffEnum.ShouldKeepOldBuffs) && (i == buffParams.Count - 1));

                        UpdateTimedBuffTimer(buffParam.Id, buffParam.RemainingTime);
                    }
                }
                else
                {
                    BuffModel.SetNewBuff(BuffBuilder.Build(buffParam), (howToUpdateBuffs == UpdateBuffEnum.ShouldKeepOldBuffs) && (i == buffParams.Count - 1));

                    UpdateTimedBuffTimer(buffParam.Id, buffParam.RemainingTime);
                }
            }

            // In this mode no entry above notified; ClearExceptList is called with true instead.
            // An empty incoming list passes an empty set.
            if (howToUpdateBuffs == UpdateBuffEnum.ShouldRemoveOldPlayerBuffs)
            {
                //Leave only buffs of the player list.
                var except = new HashSet<int>();
                foreach (var buffParam in buffParams)
                {
                    except.Add(buffParam.Id);
                }

                BuffModel.ClearExceptList(except, true);
            }
        }


        public static BuffData GetBuffDataByTypeId(int buffTypeId)
        {
            return BuffModel.GetBuffDataByTypeId(buffTypeId);
        }


        /// <summary>
        /// Gets all the buffs from the cached context list and applies all buffs in one single adding adding an extra condition to them.
        /// If the condition is not true then the buff is not applied.
        /// <p>
        /// You should not use context NONE or target NONE for this method(exceptions possible).
        /// </p>
        /// </summary>
        public static GameBuff GetGameBuff(BuffContextType context,
                                           BuffHierarchyType hierarchy,
                                           FarmsType hierarchyFarmType,
                                           int hierarchyCategoryId,
                                           int hierarchyGroupId,
                                           int hierarchyTargetId,
                                           BuffTargetType targetEffectType,
                                           int targetEffectId = 0,
                                           bool cachingOn = true)
        {
            // Requests must name a concrete context and target; the any-values are rejected with
            // an ArgumentException.
            if (context == BuffContextType.AnyContext || targetEffectType == BuffTargetType.AnyTarget)
            {
                throw new ArgumentException("Do not use any context or any target for requesting a buff list. The system is taking care of that any buff is added to every context.");
            }

            // The cache key holds a single id chosen by the requested hierarchy, not all three
            // building ids.
            var mostImportantHierarchyFarmType = GetMostImportantHierarchyFarmType(hierarchy, hierarchyFarmType, hierarchyCategoryId, hierarchyGroupId, hierarchyTargetId);

            GameBuff gameBuff;

            //Check if the gameBuff needs to be recalculated
            if (cachingOn)
            {
                gameBuff = BuffModel.GetCachedGameBuff(context, hierarchy, mostImportantHierarchyFarmType, targetEffectType, targetEffectId);

                // A cached buff is reused only when it was built at the current BuffModel.Version.
                // An older one is rebuilt and replaces it.
                if (gameBuff != null && gameBuff.Version == BuffModel.Version)
                {
                    return gameBuff;
                }
            }

            //Reevaluate buffs
            gameBuff = GameBuff.Create();
            var buffs = BuffModel.GetBuffs(context, targetEffectType);
            if (buffs != null)
            {
                foreach (var buffData in buffs)
                {
                    // Target ids only filter when both sides are non-zero. A buff with id 0
                    // applies to every target id, and a request with 0 takes buffs of any target
                    // id.
                    if (buffData.TargetEffectId != 0 &&
                        targetEffectId != 0 &&
                        buffData.TargetEffectId != targetEffectId)
                    {
                        continue;
                    }

                    // Buffs whose hierarchy value orders above the requested one are skipped, so a
                    // request gathers only its own level and the levels ordered below it.
                    if (buffData.Hierarchy > hierarchy)
                    {
                        continue;
                    }

                    // Levels up to Player need no id check. Farm, building, group and category
                    // buffs must match the corresponding request id: a Building buff with
                    // HierarchyId 42 counts only when hierarchyTargetId is 42. Buffs at any other
                    // level above Player are never added.
                    if (buffData.Hierarchy <= BuffHierarchyType.Player)
                    {
                        gameBuff.Add(buffData);
                    }
                    else if (buffData.Hierarchy == BuffHierarchyType.Farm) //Check if it matches the hierarchy id.
                    {
                        if (buffData.HierarchyId != (int)hierarchyFarmType)
                        {
                            continue;
                        }

                        gameBuff.Add(buffData);
                    }
                    else if (buffData.Hierarchy == BuffHierarchyType.Building) //Check if it matches the hierarchy id.
                    {
                        if (buffData.HierarchyId != hierarchyTargetId)
                        {
                            continue;
                        }

                        gameBuff.Add(buffData);
                    }
                    else if (buffData.Hierarchy == BuffHierarchyType.BuildingGroup) //Check if it matches the hierarchy id.
                    {
                        if (buffData.HierarchyId != hierarchyGroupId)
                        {
                            continue;
                        }

                        gameBuff.Add(buffData);
                    }
                    else if (buffData.Hierarchy == BuffHierarchyType.BuildingCategory) //Check if it matches the hierarchy id.
                    {
                        if (buffData.HierarchyId != hierarchyCategoryId)
                        {
                            continue;
                        }

                        gameBuff.Add(buffData);
                    }
                }
            }

            // Stamping the version lets later calls detect stale cache entries; uncached results
            // are stamped too.
            gameBuff.Version = BuffModel.Version;

            if (cachingOn)
            {
                BuffModel.CacheGameBuff(context, hierarchy, mostImportantHierarchyFarmType, targetEffectType, targetEffectId, gameBuff);
            }

            return gameBuff;
        }


        private static int GetMostImportantHierarchyFarmType(BuffHierarchyType hierarchy, FarmsType hierarchyFarmType,
                                                             int hierarchyCategoryId, int hierarchyGroupId, int hierarchyTargetId)
        {
            // Returns the id of the requested level itself: building id, building group id,
            // category id or farm type value. For other levels the hierarchy enum value is used;
            // Farm with farm type value 2 gives 2.
            if (hierarchy == BuffHierarchyType.Building)
            {
                return hierarchyTargetId;
            }

            if (hierarchy == BuffHierarchyType.BuildingGroup)
            {
                return hierarchyGroupId;
            }

            if (hierarchy == BuffHierarchyType.BuildingCategory)
            {
                return hierarchyCategoryId;
            }

            if (hierarchy == BuffHierarchyType.Farm)
            {
                return (int)hierarchyFarmType;
            }

            return (int)hierarchy;
        }


        private static void OnHappinessChanged(FarmData farmData)
        {
            // The synthetic buff targets Cost, not Happiness, so the Happiness query below never
            // sees its own output. ApplyTo(0) gives what the Happiness buffs yield from a zero
            // base, for example 10. That is added to farm happiness 50, and the resulting 60 is
            // turned into the factor addition.
            var buffId = kHappinessBuffId - (int)farmData.FarmType;

            //Get happiness buff
            var buff = GetGameBuff(BuffContextType.Production,
                                   BuffHierarchyType.Farm,
                                   farmData.FarmType,
                                   BuffTargetType.Happiness,
                                   cachingOn: true);

            var plusValue = farmData.Happiness;
            var factorAddition = buff.ApplyTo(0);
            plusValue = factorAddition + plusValue;

            var gameBuffData = BuffModel.GetBuff(buffId);
            if (gameBuffData != null)
            {
                // Updates keep type id 0, multiplication 1 and remaining time 0, so the happiness
                // buff stays without a time limit and the timer is untouched.
                UpdateBuffValues(buffId, 0, 1, FarmService.GetHappinessFactorAddition(plusValue), 0, 0, true, 0, 0, 0);
            }
            else
            {
                gameBuffData = BuffBuilder.CreateHappinessRawBuff(buffId, (int)farmData.FarmType);
                gameBuffData.SetValues(1, FarmService.GetHappinessFactorAddition(plusValue), 0, 0);

                // SetNewBuff notifies listeners through its default argument.
                SetNewBuff(gameBuffData);
            }
        }


        /// <summary>
        /// Uses the buildingData to calculate the means the hierarchy target id = buildingData.BuildingId and the FarmType of hierarchy.
        /// </summary>
        public static GameBuff GetGameBuff(BuffContextType context,
                                           BuffHierarchyType hierarchy,
                                           BuildingData buildingData,
                                           BuffTargetType targetEffectType,
                                           int targetEffectId = 0,
                                           bool cachingOn = true)
        {
            // XmlId fills the building group slot and BuildingId fills the building target slot;
            // the category id is always 0.
            return GetGameBuff(context,
                               hierarchy,
                               buildingData.FarmType,
                               0, //BuildingCategory is not defined anywhere
                               buildingData.XmlId,
                               buildingData.BuildingId, targetEffectType,
                               targetEffectId,
                               cachingOn);
        }


        public static GameBuff GetGameBuff(BuffContextType context,
                                           BuffHierarchyType hierarchy,
                                           FarmsType farmType,
                                           buildingType buildingType,
                                           BuffTargetType targetEffectType,
                                           int targetEffectId = 0,
                                           bool cachingOn = true)
        {
            return GetGameBuff(context,
                               hierarchy,
                               farmType,
                               0, //BuildingCategory is not defined anywhere
                               buildingType.id,
                               0, //BuildingId is not present in buildingType
                               targetEffectType,
                               targetEffectId,
                               cachingOn);
        }


        public static GameBuff GetGameBuff(BuffContextType context,
                                           BuffHierarchyType hierarchy,
                                           FarmsType farmType,
                                           BuffTargetType targetEffectType,
                                           int targetEffectId = 0,
                                           bool cachingOn = true)
        {
            // All building ids are 0, so building, group and category buffs match only when their
            // HierarchyId is 0.
            return GetGameBuff(context,
                               hierarchy,
                               farmType,
                               0,
                               0,
                               0,
                               targetEffectType,
                               targetEffectId,
                               cachingOn);
        }

        /// <summary>
        /// Fetches the combined buff and applies it; this double overload and the int one below
        /// differ only in value type.
        /// </summary>
        public static double ApplyGameBuff(BuffContextType context,
                                           BuffHierarchyType hierarchy,
                                           FarmsType farmType,
                                           BuffTargetType targetEffectType,
                                           double originalValue,
                                           int targetEffectId = 0,
                                           bool cachingOn = true)
        {
            var playerMaxProductBuff = GetGameBuff(context,
                                                   hierarchy,
                                                   farmType,
                                                   targetEffectType,
                                                   targetEffectId,
                                                   cachingOn: cachingOn);

            return playerMaxProductBuff.ApplyTo(originalValue);
        }

        public static int ApplyGameBuff(BuffContextType context,
                                        BuffHierarchyType hierarchy,
                                        FarmsType farmType,
                                        BuffTargetType targetEffectType,
                                        int originalValue,
                                        int targetEffectId = 0,
                                        bool cachingOn = true)
        {
            var playerMaxProductBuff = GetGameBuff(context,
                                                   hierarchy,
                                                   farmType,
                                                   targetEffectType,
                                                   targetEffectId,
                                                   cachingOn: cachingOn);

            return playerMaxProductBuff.ApplyTo(originalValue);
        }

        private static void OnBuildingRemoved(BuildingData buildingData)
        {
            // Removing or leveling a building drops the cache entries keyed by its id.
            BuffModel.ClearCacheFromBuilding(buildingData.BuildingId);
        }

        private static void OnBuildingsOverwritten(FarmsType farmType)
        {
            // An overwrite clears cache entries through ClearCacheFromOldVersion(0), the same way
            // for every farm type.
            BuffModel.ClearCacheFromOldVersion(0);
        }

        private static void OnBuildingLevelChanged(BuildingData buildingData, int oldLevel)
        {
            BuffModel.ClearCacheFromBuilding(buildingData.BuildingId);
        }


        private static void UpdateTimedBuffTimer(int buffId, float remainingTime)
        {
            // Only positive remaining times start or move the timer.
            if (remainingTime > 0)
            {
                // If the it's the same buff id is better to read from model, so it is taking care of stacked buffs or multiple buffs same id.
                if (timedBuffTimer.GetParameter() == buffId)
                {
                    // Several buffs may share this id, so the model is asked for the shortest
                    // timed buff, which may be a different buff.
                    var shortestTimedBuff = BuffModel.GetShortestTimedBuff();
                    timedBuffTimer.UpdateParameter(shortestTimedBuff.Id);
                    timedBuffTimer.UpdateEndTimeStamp(shortestTimedBuff.EndTimestamp);
                }
                else
                {
                    // Another buff takes over only when the timer is idle or this buff ends
                    // sooner. With the timer at 900, a buff ending at 850 takes over, and one
                    // ending at 950 waits until RemoveBuff retargets the timer.
                    var endTimeStamp = TimeUtil.RealTimeSinceStartup + remainingTime;

                    //When there are no timers in the timer, just start a new one.
                    if (Mathf.Approximately(timedBuffTimer.EndTimeStamp, 0) || timedBuffTimer.EndTimeStamp > endTimeStamp)
                    {
                        timedBuffTimer.UpdateParameter(buffId);
                        timedBuffTimer.UpdateEndTimeStamp(endTimeStamp);
                    }
                }
            }
        }

        private static void OnTimedBuffEnded(int buffId)
        {
            // RemoveBuff also moves the timer on to the next shortest timed buff.
            RemoveBuff(buffId);
        }
    }
}
