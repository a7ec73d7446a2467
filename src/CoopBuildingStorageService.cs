/*
 * Keeps an in-memory count of stored buildings per building id and stage id, and lets callers
 * overwrite a count with a value from elsewhere. CoopBuildingStorageModel owns one shared static
 * dictionary and raises BuildingAdded on every add. CoopBuildingStorageService subscribes to that
 * event in its static constructor. Its SetBuildingToStorage turns an absolute value into the
 * model's clear-then-add calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PELSALIA.AoK
{
    public static class CoopBuildingStorageModel
    {
        /// <summary>
        /// Raised after every AddBuildingToStorage call with the added amount, not the new total.
        /// </summary>
        public static event Action<int, int, int> BuildingAdded; // int buildingId, int stageId, int amount
        /// <summary>
        /// Outer key is the building id and inner key is the stage id. Cleared stages stay in the
        /// map with a count of 0 rather than being removed.
        /// </summary>
        private static readonly Dictionary<int, Dictionary<int, int>> buildingsInStorage  = new Dictionary<int, Dictionary<int, int>>();
        
        public static void ClearAllStoredBuildings()
        {
            buildingsInStorage.Clear();
        }
        
        /// <summary>
        /// Adds to any existing count, so two calls with 3 and 2 for the same building and stage
        /// leave 5. An unknown building or stage starts at the given amount. Integer addition is
        /// unchecked by default, so a total past int.MaxValue wraps.
        /// </summary>
        public static void AddBuildingToStorage(int buildingId, int stageId, int amount)
        {
            if (buildingsInStorage.TryGetValue(buildingId, out Dictionary<int, int> buildingTypeDictionary))
            {
                if (buildingTypeDictionary.TryGetValue(stageId, out int storedAmount))
                {
                     storedAmount += amount;
                    buildingTypeDictionary[stageId] = storedAmount;
                }
                else
                {
                    buildingsInStorage[buildingId].Add(stageId, amount);
                }
            }
            else
            {
                buildingsInStorage.Add(buildingId, new Dictionary<int, int>(){{stageId, amount}});
            }
            
            BuildingAdded?.Dispatch(buildingId, stageId, amount);
        }

        /// <summary>
        /// Sets the count to 0 instead of removing the entry, so TryGetStorageAmount still returns
        /// true for it. Ids that were never added are ignored.
        /// </summary>
        public static void ClearStorage(int buildingId, int stageId)
        {
            if (buildingsInStorage.TryGetValue(buildingId, out var buildingTypeDictionary) &&
                buildingTypeDictionary.ContainsKey(stageId))
            {
                buildingTypeDictionary[stageId] = 0;

            }
        }

        /// <summary>
        /// Returns false for an unknown building or stage, and amount is 0 in both of those cases.
        /// </summary>
        public static bool TryGetStorageAmount(int buildingId, int stageId, out int amount)
        {
            amount = 0;
            
            return buildingsInStorage.TryGetValue(buildingId, out var buildingTypeDictionary)
                   && buildingTypeDictionary.TryGetValue(stageId, out amount);
        }
    }

    public static class CoopBuildingStorageService
    {
        /// <summary>
        /// Runs once, before the first use of the service, so the handler is attached before any
        /// SetBuildingToStorage call can add.
        /// </summary>
        static CoopBuildingStorageService()
        {
            CoopBuildingStorageModel.BuildingAdded += OnBuildingAdded;
        }

        /// <summary>
        /// Makes the stored count equal to value. For example, stored 3 and value 5 clears to 0 and
        /// then adds 5. Stored 5 and value 5 changes nothing. With no entry, storedAmount is 0, so
        /// value 2 adds 2 and value 0 does nothing. The long is cast to int, which wraps above int
        /// range in an unchecked context.
        /// </summary>
        public static void SetBuildingToStorage(int buildingId, int stageId, long value)
        {
            if (CoopBuildingStorageModel.TryGetStorageAmount(buildingId, stageId, out int storedAmount) && storedAmount != value)
            {
                CoopBuildingStorageModel.ClearStorage(buildingId, stageId);
                CoopBuildingStorageModel.AddBuildingToStorage(buildingId, stageId, (int) value);
            }
            else if (storedAmount <= 0 && value > 0)
            {
                CoopBuildingStorageModel.AddBuildingToStorage(buildingId, stageId, (int) value);
            }
        }

        private static void OnBuildingAdded(int buildingId, int stageId, int amount)
        {
        
        }
        
    }
}
