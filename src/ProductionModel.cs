/*
 * Keeps two in-memory lists of running productions, one for the local player and one for another
 * player, each keyed by farm type plus building id. Adding or removing an entry re-sorts its list
 * through ProductionTimeComparer, ascending by InitialTimeStamp. The Added, Updated and Removed
 * events fire only for changes to the local player's list, and ProductionService re-raises them.
 * All state is static, so every caller shares both lists.
 */
using PELSALIA.AoK.Generated.Balancing;
using System.Collections.Generic;

namespace PELSALIA.AoK
{
    public static class ProductionModel
    {
        public static event System.Action<ProductionData> ProductionAdded;

        public static event System.Action<ProductionData> ProductionUpdated;

        public static event System.Action<bool, FarmsType, int> ProductionRemoved;

        /// <summary>
        /// Each list holds at most one entry per farm type and building id, which AddProductionData
        /// enforces.
        /// </summary>
        private static readonly List<ProductionData> runningProductions = new List<ProductionData>();
        private static readonly List<ProductionData> otherPlayerRunningProductions = new List<ProductionData>();

        private static readonly ProductionTimeComparer productionTimeComparer = new ProductionTimeComparer(SortOrderType.Ascending);

        public static ProductionData GetProductionData(bool isMyPlayer, FarmsType farmType, int buildingId)
        {
            return InternalGetRunningProduction(isMyPlayer ? runningProductions : otherPlayerRunningProductions, farmType, buildingId);
        }

        /// <summary>
        /// Linear search that returns the first match, or null if there is none.
        /// </summary>
        private static ProductionData InternalGetRunningProduction(IReadOnlyList<ProductionData> productions, FarmsType farmType, int buildingId)
        {
            for (var i = 0; i < productions.Count; i++)
            {
                ProductionData elem = productions[i];
                if (elem.FarmType == farmType && elem.BuildingId == buildingId)
                {
                    return elem;
                }
            }

            return null;
        }

        /// <summary>
        /// The state is computed from each entry's RemainingTime at call time, so the answer
        /// changes as timers run.
        /// </summary>
        public static bool IsRecipeSomewhereInState(bool isMyPlayer, int recipeId, ProductionState productionState)
        {
            if (isMyPlayer)
            {
                for (var i = 0; i < runningProductions.Count; i++)
                {
                    if (runningProductions[i].RecipeId == recipeId
                        & runningProductions[i].ProductionState == productionState)
                    {
                        return true;
                    }
                }
            }
            else
            {
                for (var i = 0; i < otherPlayerRunningProductions.Count; i++)
                {
                    if (otherPlayerRunningProductions[i].RecipeId == recipeId
                        & otherPlayerRunningProductions[i].ProductionState == productionState)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first entry in list order that still has remaining time above zero. The farm
        /// type filter is skipped for FarmsType.None. Because lists are kept in InitialTimeStamp
        /// order, the result is the earliest-stamped running production. Every entry needs a
        /// non-null RemainingTime here.
        /// </summary>
        public static ProductionData GetShortestProductionData(bool isMyPlayer, FarmsType farmType = FarmsType.None)
        {
            if (isMyPlayer)
            {
                for (var i = 0; i < runningProductions.Count; i++)
                {
                    ProductionData item = runningProductions[i];
                    if (item.RemainingTime.RemainingTime > 0)
                    {
                        if (farmType == FarmsType.None || item.FarmType == farmType)
                        {
                            return item;
                        }
                    }
                }
            }
            else
            {
                for (var i = 0; i < otherPlayerRunningProductions.Count; i++)
                {
                    ProductionData item = otherPlayerRunningProductions[i];
                    if (item.RemainingTime.RemainingTime > 0)
                    {
                        if (farmType == FarmsType.None || item.FarmType == farmType)
                        {
                            return item;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Replaces a matching entry in place without re-sorting. Only the local list fires
        /// Updated. When nothing matches, it falls through to AddProductionData.
        /// </summary>
        public static void SetProductionData(bool isMyPlayer, ProductionData productionData)
        {
            if (isMyPlayer)
            {
                for (var i = 0; i < runningProductions.Count; i++)
                {
                    ProductionData elem = runningProductions[i];
                    if (elem.FarmType == productionData.FarmType && elem.BuildingId == productionData.BuildingId)
                    {
                        runningProductions[i] = productionData;
                        ProductionUpdated.Dispatch(productionData);
                        return;
                    }
                }
            }
            else
            {
                for (var i = 0; i < otherPlayerRunningProductions.Count; i++)
                {
                    ProductionData elem = otherPlayerRunningProductions[i];
                    if (elem.FarmType == productionData.FarmType && elem.BuildingId == productionData.BuildingId)
                    {
                        otherPlayerRunningProductions[i] = productionData;
                        return;
                    }
                }
            }

            AddProductionData(isMyPlayer, productionData);
        }

        public static void AddProductionData(bool isMyPlayer, ProductionData productionData)
        {
            ProductionData productionDataInProgress = GetProductionData(isMyPlayer, productionData.FarmType, productionData.BuildingId);

            // Duplicate guard: an existing entry for the same farm and building stays in place,
            // and the new data is dropped with a warning and no event.
            if (productionDataInProgress != null)
            {
                GGLog.LogWarning("The production has already been started!", LogMessageType.GamePlay);
                return;
            }

            if (isMyPlayer)
            {
                runningProductions.Add(productionData);
                // Sorting after each add keeps the order that GetShortestProductionData depends
                // on.
                runningProductions.Sort(productionTimeComparer);
                ProductionAdded.Dispatch(productionData);
            }
            else
            {
                otherPlayerRunningProductions.Add(productionData);
                otherPlayerRunningProductions.Sort(productionTimeComparer);
            }
        }

        /// <summary>
        /// Does nothing when no entry matches. The Removed event always passes true, because only
        /// the local branch raises it.
        /// </summary>
        public static void RemoveProductionData(bool isMyPlayer, FarmsType farmType, int buildingId)
        {
            ProductionData data = GetProductionData(isMyPlayer, farmType, buildingId);

            if (data != null)
            {
                if (isMyPlayer)
                {
                    runningProductions.Remove(data);
                    runningProductions.Sort(productionTimeComparer);
                    ProductionRemoved.Dispatch(true, farmType, buildingId);
                }
                else
                {
                    otherPlayerRunningProductions.Remove(data);
                    otherPlayerRunningProductions.Sort(productionTimeComparer);
                }
            }
        }

        public static void RemovePlayerProductionData(bool isMyPlayer)
        {
            if (isMyPlayer)
            {
                // Walks backwards because each call removes an element from the list being
                // iterated.
                for (int i = runningProductions.Count - 1; i >= 0; i--)
                {
                    RemoveProductionData(true, runningProductions[i].FarmType, runningProductions[i].BuildingId);
                }
            }
            else
            {
                for (int i = otherPlayerRunningProductions.Count - 1; i >= 0; i--)
                {
                    RemoveProductionData(false, otherPlayerRunningProductions[i].FarmType, otherPlayerRunningProductions[i].BuildingId);
                }
            }
        }

        /// <summary>
        /// Full replacement. For the local list, a production present both before and after fires
        /// Removed and then Added, never Updated.
        /// </summary>
        public static void SetProductionData(bool isMyPlayer, IList<ProductionData> productions)
        {
            // Remove obsolete data...
            if (isMyPlayer)
            {
                for (int i = runningProductions.Count - 1; i >= 0; i--)
                {
                    RemoveProductionData(true, runningProductions[i].FarmType, runningProductions[i].BuildingId);
                }
            }
            else
            {
                for (int i = otherPlayerRunningProductions.Count - 1; i >= 0; i--)
                {
                    RemoveProductionData(false, otherPlayerRunningProductions[i].FarmType, otherPlayerRunningProductions[i].BuildingId);
                }
            }

            for (var i = 0; i < productions.Count; i++)
            {
                if (productions[i] != null)
                {
                    AddProductionData(isMyPlayer, productions[i]);
                }
            }
        }
    }
}
