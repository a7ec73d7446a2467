/*
 * Facade over CoopInventoryModel that also keeps the model's two storage-capacity totals in step
 * with building and outskirt events. The static constructor subscribes to those events and to
 * ResourceValueChanged, which it fans out to the per-resource listeners registered here. Building
 * capacity counts only Idle or Upgrading buildings. It is adjusted step by step on add, remove,
 * state and level changes, and rebuilt from scratch when buildings are overwritten. Outskirt
 * capacity is only ever increased. InventoryProvider exposes GetValue through IInventoryProvider.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public static class CoopInventoryService
    {
        /// <summary>
        /// Stateless adapter; each lookup goes straight to the static GetValue.
        /// </summary>
        private class CoopInventoryProvider : IInventoryProvider
        {
            public long GetValue(ResourcesType resourceType)
            {
                return CoopInventoryService.GetValue(resourceType);
            }
        }

        /// <summary>
        /// Keyed by the resource's int value; each list holds listeners in registration order.
        /// </summary>
        private static readonly Dictionary<int, List<Action<long>>> inventoryChangeCallbacks =
            new Dictionary<int, List<Action<long>>>(4);

        /// <summary>
        /// Runs once, before the first use of any static member of this class, so events raised
        /// earlier are not seen, and no handler here is ever unsubscribed.
        /// </summary>
        static CoopInventoryService()
        {
            CoopInventoryModel.ResourceValueChanged += OnResourceValueChanged;
            BuildingGroundModel.BuildingAdded += OnBuildingAdded;
            BuildingGroundModel.BuildingRemoved += OnBuildingRemoved;
            BuildingGroundModel.BuildingsOverwritten += OnBuildingsOverwritten;
            BuildingGroundModel.BuildingStateChanged += OnBuildingStateChanged;
            BuildingGroundModel.BuildingLevelChanged += OnBuildingLevelChanged;

            OutskirtsModel.OutskirtUpdated += OnOutskirtUpdated;
            OutskirtsModel.OutskirtAdded += OnOutskirtAdded;
        }

        private static void OnOutskirtUpdated(OutskirtData outskirtData)
        {
            // Only the local player's outskirts count. The level is 1-based, and an out-of-range
            // level or a stage without capacity changes nothing.
            if (!outskirtData.IsMyPlayer)
            {
                return;
            }

            outsideBuildingType outskirtBalancingData =
                BalancingDataService.GetBalancingData<outsideBuildingType>((int)outskirtData.OutskirtsType);
            int outskirtStageIndex = outskirtData.OutskirtsLevel - 1;

            if (outskirtStageIndex < 0 || outskirtStageIndex >= outskirtBalancingData.outsideBuildingStage.Length)
            {
                return;
            }

            outsideBuildingStageType outskirtStageBalancingData =
                outskirtBalancingData.outsideBuildingStage[outskirtStageIndex];
            if (outskirtStageBalancingData == null || outskirtStageBalancingData.storageCapacity == 0)
            {
                return;
            }

            // An upgrade adds only the step between stages: level 3, with capacities 300 at stage
            // 2 and 500 at stage 3, adds 200, while level 1 adds its full capacity.
            long balancingAmount = outskirtStageBalancingData.storageCapacity;
            if (outskirtStageIndex > 0)
            {
                balancingAmount -= outskirtBalancingData.outsideBuildingStage[outskirtStageIndex - 1].storageCapacity;
            }

            CoopInventoryModel.SetGlobalStorageCapacityFromOutskirts(CoopInventoryModel
                .GetGlobalStorageCapacityFromOutskirts() + balancingAmount);
        }


        private static void OnOutskirtAdded(OutskirtData outskirtData)
        {
            if (!outskirtData.IsMyPlayer)
            {
                return;
            }

            outsideBuildingType outskirtBalancingData =
                BalancingDataService.GetBalancingData<outsideBuildingType>((int)outskirtData.OutskirtsType);
            int outskirtStageIndex = outskirtData.OutskirtsLevel - 1;

            if (outskirtStageIndex < 0 || outskirtStageIndex >= outskirtBalancingData.outsideBuildingStage.Length)
            {
                return;
            }

            outsideBuildingStageType outskirtStageBalancingData =
                outskirtBalancingData.outsideBuildingStage[outskirtStageIndex];
            if (outskirtStageBalancingData == null || outskirtStageBalancingData.storageCapacity == 0)
            {
                return;
            }

            // A newly added outskirt adds the full capacity of its current stage, not a step.
            CoopInventoryModel.SetGlobalStorageCapacityFromOutskirts(CoopInventoryModel
                .GetGlobalStorageCapacityFromOutskirts() + outskirtStageBalancingData.storageCapacity);
        }

        public static void Clear()
        {
            CoopInventoryModel.Clear();
        }

        public static void SetValueRange(ResourceChangeVO[] changes)
        {
            CoopInventoryModel.SetResourceRange(changes);
        }

        private static void ChangeValue(ResourcesType type, long value)
        {
            CoopInventoryModel.ChangeValue(type, value);
        }


        /// <summary>
        /// The sign of the argument is ignored: DecreaseValue(x, 5) and DecreaseValue(x, -5) both
        /// subtract 5, and IncreaseValue always adds the absolute value.
        /// </summary>
        public static void DecreaseValue(ResourcesType type, long value)
        {
            if (value > 0)
            {
                ChangeValue(type, -value);
            }
            else
            {
                ChangeValue(type, value);
            }
        }

        public static void IncreaseValue(ResourcesType type, long value)
        {
            if (value < 0)
            {
                ChangeValue(type, -value);
            }
            else
            {
                ChangeValue(type, value);
            }
        }


        /// <summary>
        /// Each NewValue is treated as an amount to subtract or add, not as a target value.
        /// </summary>
        public static void DecreaseValueRange(IList<ResourceChangeVO> changes)
        {
            CoopInventoryModel.ChangeResourceRange(changes, true);
        }

        public static void IncreaseValueRange(IList<ResourceChangeVO> changes)
        {
            CoopInventoryModel.ChangeResourceRange(changes, false);
        }

        public static long GetValue(ResourcesType type)
        {
            return CoopInventoryModel.GetValue(type);
        }

        public static void AddResourceChangeListener(ResourcesType resource, Action<long> callback)
        {
            var resourceId = (int) resource;

            // The first listener for a resource creates its list; adding the same callback twice
            // makes it run twice.
            if (inventoryChangeCallbacks.ContainsKey(resourceId))
            {
                inventoryChangeCallbacks[resourceId].Add(callback);
            }
            else
            {
                inventoryChangeCallbacks[resourceId] = new List<Action<long>>(){callback};
            }
        }

        public static void RemoveResourceChangeListener(ResourcesType resource, Action<long> callback)
        {
            var resourceId = (int) resource;

            if (inventoryChangeCallbacks.ContainsKey(resourceId))
            {
                // List.Remove drops only the first matching entry, and an emptied list stays in
                // the dictionary.
                inventoryChangeCallbacks[resourceId].Remove(callback);
            }
        }

        /// <summary>
        /// For each changed resource, every listener registered for it receives that entry's
        /// Amount, in registration order; resources without listeners are skipped.
        /// </summary>
        private static void OnResourceValueChanged(ResourceChangeVO[] obj)
        {
            for (int i = 0; i < obj.Length; i++)
            {
                var resource = (int)obj[i].ResourceType;
                List<Action<long>> callbackList = null;
                if (inventoryChangeCallbacks.TryGetValue(resource, out callbackList))
                {
                    if (callbackList == null)
                    {
                        continue;
                    }

                    for (int j = 0; j < callbackList.Count; j++)
                    {
                        callbackList[j].Dispatch(obj[i].Amount);
                    }
                }
            }
        }

        private static void OnBuildingAdded(BuildingData buildingData)
        {
            if (buildingData.BuildingState == BuildingState.Idle || buildingData.BuildingState == BuildingState.Upgrading)
            {
                ApplyBuildingCapacity(buildingData, false);
            }
        }

        private static void OnBuildingRemoved(BuildingData buildingData)
        {
            // Removal subtracts only for idle or upgrading buildings, the states that were counted.
            if (buildingData.BuildingState == BuildingState.Idle || buildingData.BuildingState == BuildingState.Upgrading)
            {
                ApplyBuildingCapacity(buildingData, true);
            }
        }

        private static void OnBuildingStateChanged(BuildingData buildingData, BuildingState oldState)
        {
            // Capacity is added only when a building moves from an uncounted state into Idle or
            // Upgrading. Moving between those two states, or out of them, leaves the total
            // unchanged.
            if (oldState != BuildingState.Idle && oldState != BuildingState.Upgrading)
            {
                if (buildingData.BuildingState == BuildingState.Idle || buildingData.BuildingState == BuildingState.Upgrading)
                {
                    ApplyBuildingCapacity(buildingData, false);
                }
            }
        }

        private static void OnBuildingLevelChanged(BuildingData buildingData, int oldLevel)
        {
            // Only a capacity increase is applied: going from level 2 with 200 to level 3 with 350
            // adds 150, while a decrease leaves the total as it was. The building's state is not
            // checked here.
            var balData = BalancingDataModel.GetBalancingData<buildingType>(buildingData.XmlId);
            stageType oldStageType = balData.GetStageType(oldLevel);
            stageType newStageType = balData.GetStageType(buildingData.Level);

            int balancingData = newStageType.storageCapacity - oldStageType.storageCapacity;
            if (balancingData > 0)
            {
                CoopInventoryModel.SetGlobalStorageCapacityFromBuildings(CoopInventoryModel
                    .GetGlobalStorageCapacityFromBuildings() + balancingData);
            }
        }

        /// <summary>
        /// Shared by add and remove: the current stage's capacity is added, or subtracted when
        /// negate is true, and a stage with zero capacity changes nothing.
        /// </summary>
        private static void ApplyBuildingCapacity(BuildingData building, bool negate)
        {
            var buildingType = BalancingDataService.GetBalancingData<buildingType>(building.XmlId);
            stageType stageType = buildingType.GetStageType(building.Level);
            if (stageType.storageCapacity != 0)
            {
                CoopInventoryModel.SetGlobalStorageCapacityFromBuildings(CoopInventoryModel
                    .GetGlobalStorageCapacityFromBuildings() + (negate ? -stageType.storageCapacity : stageType.storageCapacity));
            }
        }

        private static void OnBuildingsOverwritten(FarmsType farmId)
        {
            // Rebuilds the building total from scratch across every farm whose id is below 20,
            // regardless of the farmId argument, counting only Idle and Upgrading buildings.
            long storageFromBuildings = 0;

            farmType[] allFarms = BalancingDataService.GetBalancingData<farmType>();
            for (int i = 0; i < allFarms.Length; i++)
            {
                if (allFarms[i].id < 20)
                {
                    BuildingData[] allBuildings = BuildingGroundModel.GetAllBuildings(true, (FarmsType)allFarms[i].id);
                    if (allBuildings == null)
                    {
                        continue;
                    }

                    for (int j = 0; j < allBuildings.Length; j++)
                    {
                        if (allBuildings[j].BuildingState != BuildingState.Idle && allBuildings[j].BuildingState != BuildingState.Upgrading)
                        {
                            continue;
                        }

                        var buildingType = BalancingDataService.GetBalancingData<buildingType>(allBuildings[j].XmlId);
                        stageType stageType = buildingType.GetStageType(allBuildings[j].Level);
                        storageFromBuildings += stageType.storageCapacity;
                    }
                }
            }

            // A zero sum leaves the previous total in place rather than writing 0.
            if (storageFromBuildings != 0)
            {
                CoopInventoryModel.SetGlobalStorageCapacityFromBuildings(storageFromBuildings);
            }
        }

        public static void SetProfilePictureRange(IEnumerable<ProfilePictureAmountVO> profilePics)
        {
            CoopInventoryModel.SetProfilePictureRange(profilePics);
        }

        public static IInventoryProvider InventoryProvider
        {
            // Created on first access and reused afterwards.
            get
            {
                return inventoryProvider ??
                       (inventoryProvider = new CoopInventoryProvider());
            }
        }

        private static CoopInventoryProvider inventoryProvider;
    }
}
