/*
 * Holds farm data in static state: one FarmData per own farm type, one slot for a visited player's
 * farm, and CurrentFarmData for the farm being shown. Changes to the current farm update it and
 * raise WorkersUpdated or HappinessUpdated. An own farm that is not current raises only
 * WorkersUpdated, and a visited farm that is not current raises nothing. SetFarmData must run at
 * least once before SetCurrentFarmData, UpdateHappiness, UseWorkers or AddWorkers, because these
 * read CurrentFarmData directly.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public static class FarmModel
    {
        public static ProgressTime ProgressCompleteInfoBubbleTime { get; set; }
        
        public static FarmData CurrentFarmData;
        public static FarmData OtherPlayerFarmData;
        public static bool LoadVisitData;
        /// <summary>
        /// Farm type that was current before the last switch made by SetCurrentFarmData.
        /// </summary>
        public static FarmsType LastVisitedFarmType = FarmsType.MainFarm;
        
        /// <summary>
        /// Own farms keyed by farm type; at most one entry per type.
        /// </summary>
        private static readonly Dictionary<FarmsType, FarmData> ownPlayerFarms = new();

        public static event Action<FarmData> WorkersUpdated;
        public static event Action<FarmData> HappinessUpdated;
        public static event Action<FarmData> CurrentFarmSwitched;

        public static FarmData GetOwnFarmData(FarmsType farmType)
        {
            return ownPlayerFarms.TryGetValue(farmType, out FarmData ownPlayerFarmData) ? ownPlayerFarmData : null;
        }
        
        /// <summary>
        /// Inserts or overwrites the improvement's level. An own farm must already be stored, and a
        /// visited farm must match farmsType; otherwise nothing changes and no event is raised.
        /// </summary>
        public static void SetFarmImprovement(bool isMyPlayer, FarmsType farmsType, int improvementId, int level)
        {
            if (isMyPlayer)
            {
                if (ownPlayerFarms.TryGetValue(farmsType, out FarmData farmData))
                {
                    if (farmData.activeFarmImprovements.ContainsKey(improvementId))
                    {
                        farmData.activeFarmImprovements[improvementId] = level;
                    }
                    else
                    {
                        farmData.activeFarmImprovements.Add(improvementId, level);
                    }
                }
            }
            else if(OtherPlayerFarmData != null && OtherPlayerFarmData.FarmType == farmsType)
            {
                if (OtherPlayerFarmData.activeFarmImprovements.ContainsKey(improvementId))
                {
                    OtherPlayerFarmData.activeFarmImprovements[improvementId] = level;
                }
                else
                {
                    OtherPlayerFarmData.activeFarmImprovements.Add(improvementId, level);
                }
            }
        }

        public static void SetFarmData(FarmData farmData)
        {
            if (farmData.IsMyPlayer)
            {
                // TryGetValue only picks between overwrite and Add; either way the entry ends up
                // as the new data.
                if (ownPlayerFarms.TryGetValue(farmData.FarmType, out FarmData _))
                {
                    ownPlayerFarms[farmData.FarmType] = farmData;
                }
                else
                {
                    ownPlayerFarms.Add(farmData.FarmType, farmData);
                }
            }
            else
            {
                OtherPlayerFarmData = farmData;
            }

            // A farm becomes current only when none is set yet or it has the same owner side and
            // type as the current one, so loading another farm's data does not switch the view.
            // Switching is done by SetCurrentFarmData, and CurrentFarmSwitched is not raised here.
            if (CurrentFarmData == null || (farmData.IsMyPlayer == CurrentFarmData.IsMyPlayer && farmData.FarmType == CurrentFarmData.FarmType))
            {
                CurrentFarmData = farmData;
                WorkersUpdated.Dispatch(farmData);
                HappinessUpdated.Dispatch(farmData);
            }
        }

        public static void RemoveOtherPlayerFarmData()
        {
            OtherPlayerFarmData = null;
        }

        public static void SetCurrentFarmData(FarmData farmData)
        {
            if (farmData == null)
            {
                return;
            }
            // Owner side and farm type decide identity: passing a different instance of the farm
            // that is already current changes nothing.
            if (CurrentFarmData.IsMyPlayer != farmData.IsMyPlayer || CurrentFarmData.FarmType != farmData.FarmType)
            {
                LastVisitedFarmType = CurrentFarmData.FarmType;
                CurrentFarmData = farmData;

                CurrentFarmSwitched.Dispatch(farmData);
            }
        }

        public static void UpdateHappiness(bool isMyPlayer, FarmsType farmType, int amount)
        {
            if (amount == 0)
            {
                return;
            }
            
            // The amount is added, so a negative value lowers happiness. Only the current farm
            // raises HappinessUpdated.
            if (isMyPlayer == CurrentFarmData.IsMyPlayer && farmType == CurrentFarmData.FarmType)
            {
                CurrentFarmData.Happiness += amount;
                HappinessUpdated.Dispatch(CurrentFarmData);
            }
            else
            {
                if (isMyPlayer)
                {
                    if (ownPlayerFarms.TryGetValue(farmType, out FarmData ownPlayerFarmData))
                    {
                        ownPlayerFarmData.Happiness += amount;
                    }
                }
                else if (OtherPlayerFarmData != null)
                {
                    OtherPlayerFarmData.Happiness += amount;
                }
            }
        }

        public static void UseWorkers(bool isMyPlayer, FarmsType farmType, int amount)
        {
            if (amount == 0)
            {
                return;
            }
            
            // FreeWorkers is recomputed from the totals each time. With 10 total, 4 used and
            // amount 3, used becomes 7 and free 3. A negative amount gives workers back.
            if (isMyPlayer == CurrentFarmData.IsMyPlayer && farmType == CurrentFarmData.FarmType)
            {
                CurrentFarmData.UsedWorkers += amount;
                CurrentFarmData.FreeWorkers = CurrentFarmData.TotalWorkers - CurrentFarmData.UsedWorkers;
                WorkersUpdated.Dispatch(CurrentFarmData);
            }
            else
            {
                if (isMyPlayer)
                {
                    if (ownPlayerFarms.TryGetValue(farmType, out FarmData ownPlayerFarmData))
                    {
                        ownPlayerFarmData.UsedWorkers += amount;
                        ownPlayerFarmData.FreeWorkers = ownPlayerFarmData.TotalWorkers - ownPlayerFarmData.UsedWorkers;
                        WorkersUpdated.Dispatch(ownPlayerFarmData);
                    }
                }
                else if (OtherPlayerFarmData != null)
                {
                    OtherPlayerFarmData.UsedWorkers += amount;
                    OtherPlayerFarmData.FreeWorkers = OtherPlayerFarmData.TotalWorkers - OtherPlayerFarmData.UsedWorkers;
                }
            }
        }

        public static void AddWorkers(bool isMyPlayer, FarmsType farmType, int amount)
        {
            if (amount == 0)
            {
                return;
            }
            
            // Same shape as UseWorkers but changes the total: 10 total, 4 used, amount 2 gives 12
            // total and 8 free.
            if (isMyPlayer == CurrentFarmData.IsMyPlayer && farmType == CurrentFarmData.FarmType)
            {
                CurrentFarmData.TotalWorkers += amount;
                CurrentFarmData.FreeWorkers = CurrentFarmData.TotalWorkers - CurrentFarmData.UsedWorkers;
                WorkersUpdated.Dispatch(CurrentFarmData);
            }
            else
            {
                if (isMyPlayer)
                {
                    if (ownPlayerFarms.TryGetValue(farmType, out FarmData ownPlayerFarmData))
                    {
                        ownPlayerFarmData.TotalWorkers += amount;
                        ownPlayerFarmData.FreeWorkers = ownPlayerFarmData.TotalWorkers - ownPlayerFarmData.UsedWorkers;
                        WorkersUpdated.Dispatch(ownPlayerFarmData);
                    }
                }
                else if (OtherPlayerFarmData != null)
                {
                    OtherPlayerFarmData.TotalWorkers += amount;
                    OtherPlayerFarmData.FreeWorkers = OtherPlayerFarmData.TotalWorkers - OtherPlayerFarmData.UsedWorkers;
                }
            }
        }

        /// <summary>
        /// Returns -1 when no own farm of that type is stored, or when there is no visited farm
        /// data.
        /// </summary>
        public static int GetExpansionGroupId(bool isMyPlayer, FarmsType farmType)
        {
            if (isMyPlayer)
            {
                if (ownPlayerFarms.TryGetValue(farmType, out FarmData ownPlayerFarmData))
                {
                    return ownPlayerFarmData.UsedExpansionGroupId;
                }
            }
            else if (OtherPlayerFarmData != null)
            {
                return OtherPlayerFarmData.UsedExpansionGroupId;
            }
            return -1;
        }
    }
}
