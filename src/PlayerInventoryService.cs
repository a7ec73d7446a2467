/*
 * Static front for the player's inventory model. It reads and writes resource amounts,
 * re-dispatches change events, and keeps the global storage capacity in step with buildings and
 * outskirts. The static constructor subscribes to the model events, so this tracking starts the
 * first time any member of the class is used. Each resource change goes both to
 * ResourceValueChanged and to the per-resource listeners added with AddResourceChangeListener.
 * Capacity from buildings and capacity from outskirts are stored as two separate totals in
 * PlayerInventoryModel. They change by deltas on add, level or state events, and the building
 * total is recomputed when buildings are overwritten.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public static class PlayerInventoryService
    {
        #region Inventory change callbacks

        /// <summary>
        /// Callback lists are keyed by the int value of ResourcesType. The same callback can be
        /// added twice and then fires twice.
        /// </summary>
        private static readonly Dictionary<int, List<System.Action<long>>> inventoryChangeCallbacks =
            new Dictionary<int, List<System.Action<long>>>(4);

        #endregion

        #region Constructors

        static PlayerInventoryService()
        {
            PlayerInventoryModel.ResourceValueChanged += OnResourceValueChanged;

            BuildingGroundModel.BuildingAdded += OnBuildingAdded;
            BuildingGroundModel.BuildingRemoved += OnBuildingRemoved;
            BuildingGroundModel.BuildingsOverwritten += OnBuildingsOverwritten;
            BuildingGroundModel.BuildingStateChanged += OnBuildingStateChanged;
            BuildingGroundModel.BuildingLevelChanged += OnBuildingLevelChanged;

            OutskirtsModel.OutskirtUpdated += OnOutskirtUpdated;
            OutskirtsModel.OutskirtAdded += OnOutskirtAdded;
        }

        #endregion

        public static event System.Action<ResourceChangeVO[]> ResourceValueChanged;

        /// <summary>
        /// On an outskirt update, this adds the current stage's capacity minus the previous stage's
        /// capacity. Example: stage capacities of 100 and 250 at level 2 give index 1 and add 250 -
        /// 100 = 150. Level 1 adds the full capacity. Out-of-range levels and a current stage with
        /// zero capacity change nothing.
        /// </summary>
        private static void OnOutskirtUpdated(OutskirtData outskirtData)
        {
            if (!outskirtData.IsMyPlayer)
            {
                return;
            }

            // For current functionality purpose, we simply just consider the difference in capacity.
            var balancingData = BalancingDataService.GetBalancingData<outsideBuildingType>((int)outskirtData.OutskirtsType);
            // Levels start at 1, while the stage array starts at 0.
            var index = outskirtData.OutskirtsLevel - 1;

            if (index < 0 || index >= balancingData.outsideBuildingStage.Length)
            {
                return;
            }

            var currentStageType = balancingData.outsideBuildingStage[index];

            if (currentStageType == null || currentStageType.storageCapacity == 0)
            {
                return;
            }

            var changedBy = currentStageType.storageCapacity;

            if (index > 0)
            {
                changedBy -= balancingData.outsideBuildingStage[index - 1].storageCapacity;
            }

            PlayerInventoryModel.SetGlobalStorageCapacityFromOutskirts(
                PlayerInventoryModel.GetGlobalStorageCapacityFromOutskirts() + changedBy);
        }

        /// <summary>
        /// A new outskirt adds its current stage's full capacity, using the same level and
        /// zero-capacity checks as an update.
        /// </summary>
        private static void OnOutskirtAdded(OutskirtData outskirtData)
        {
            if (!outskirtData.IsMyPlayer)
            {
                return;
            }

            var balancingData = BalancingDataService.GetBalancingData<outsideBuildingType>((int)outskirtData.OutskirtsType);
            var index = outskirtData.OutskirtsLevel - 1;

            if (index < 0 || index >= balancingData.outsideBuildingStage.Length)
            {
                return;
            }

            var currentStage = balancingData.outsideBuildingStage[index];

            if (currentStage == null || currentStage.storageCapacity == 0)
            {
                return;
            }

            PlayerInventoryModel.SetGlobalStorageCapacityFromOutskirts(
                PlayerInventoryModel.GetGlobalStorageCapacityFromOutskirts() + currentStage.storageCapacity);
        }

        public static void Clear() => PlayerInventoryModel.Clear();

        public static void SetValue(ResourcesType type, long value) => PlayerInventoryModel.SetValue(type, value);
        public static void SetValueRange(ResourceChangeVO[] changes) => PlayerInventoryModel.SetResourceRange(changes);

        private static void ChangeValue(ResourcesType type, long value) => PlayerInventoryModel.ChangeValue(type, value);

        /// <summary>
        /// The sign of value is ignored. DecreaseValue always subtracts its magnitude and
        /// IncreaseValue always adds it, so -5 and 5 both remove 5 in DecreaseValue.
        /// </summary>
        public static void DecreaseValue(ResourcesType type, long value)
        {
            if (value > 0)
                ChangeValue(type, -value);
            else
                ChangeValue(type, value);
        }

        public static void IncreaseValue(ResourcesType type, long value)
        {
            if (value < 0)
                ChangeValue(type, -value);
            else
                ChangeValue(type, value);
        }

        /// <summary>
        /// Decrease resource amount with positive values!
        /// </summary>
        /// <param name="changes">Resource type with positive amount representation.</param>
        public static void DecreaseValueRange(IList<ResourceChangeVO> changes) =>
            PlayerInventoryModel.ChangeResourceRange(changes, true);

        /// <summary>
        /// Increase resource amount with positive values!
        /// </summary>
        /// <param name="changes">Resource type with positive amount representation.</param>
        public static void IncreaseValueRange(IList<ResourceChangeVO> changes) =>
            PlayerInventoryModel.ChangeResourceRange(changes, false);

        public static long GetValue(ResourcesType type) => PlayerInventoryModel.GetValue(type);

        /// <summary>
        /// The list is created on the first registration for a resource. Removing a callback leaves
        /// the list in place, even when it becomes empty.
        /// </summary>
        public static void AddResourceChangeListener(ResourcesType resource, System.Action<long> callback)
        {
            var resourceId = (int)resource;
            if (inventoryChangeCallbacks.ContainsKey(resourceId))
                inventoryChangeCallbacks[resourceId].Add(callback);
            else
                inventoryChangeCallbacks[resourceId] = new List<System.Action<long>> {callback};
        }

        public static void RemoveResourceChangeListener(ResourcesType resource, System.Action<long> callback)
        {
            var resourceId = (int)resource;
            if (inventoryChangeCallbacks.ContainsKey(resourceId))
                inventoryChangeCallbacks[resourceId].Remove(callback);
        }

        /// <summary>
        /// The general event fires first. Then, for each entry in the batch, the listeners for that
        /// resource receive the entry's Amount.
        /// </summary>
        private static void OnResourceValueChanged(ResourceChangeVO[] obj)
        {
            ResourceValueChanged.Dispatch(obj);

            for (var i = 0; i < obj.Length; i++)
            {
                var resourceType = (int) obj[i].ResourceType;

                // If the stored list is null, the lifted comparison j < resource?.Count is false
                // and no listener runs.
                if (inventoryChangeCallbacks.TryGetValue(resourceType, out var resource))
                {
                    // Avoid foreach with list/dictionary because it uses an enumerator!
                    // We also need the count each frame, as we might add or remove additional callbacks!
                    for (var j = 0; j < resource?.Count; j++)
                    {
                        resource[j].Dispatch(obj[i].Amount);
                    }
                }
            }
        }

        /// <summary>
        /// When storageLimit is set, 0 means unlimited (long.MaxValue), -1 means the global
        /// capacity, and any other value is a per-resource limit. When it is not set, the global
        /// capacity applies.
        /// </summary>
        public static long GetStorageCapacity(ResourcesType resource)
        {
            resourceType type =
                BalancingDataService.GetBalancingData<resourceType>((int)resource);
            if (type.storageLimitSpecified)
            {
                switch (type.storageLimit)
                {
                    case 0: // means: it can be stocked with infinitely large quantities!
                        return long.MaxValue;
                    case -1:
                        return PlayerInventoryModel.GetGlobalStorageCapacity();
                    default:
                        return type.storageLimit;
                }
            }

            return PlayerInventoryModel.GetGlobalStorageCapacity();
        }

        /// <summary>
        /// Uses the same rules as GetStorageCapacity, minus the current amount. Only the
        /// per-resource case is clamped at 0. Example: a limit of 100 with 120 stored gives 0,
        /// while a global capacity of 100 with 120 stored gives -20.
        /// </summary>
        public static long GetFreeStorageCapacity(ResourcesType resource)
        {
            var current = PlayerInventoryModel.GetValue(resource);
            var type = BalancingDataService.GetBalancingData<resourceType>((int)resource);

            if (type.storageLimitSpecified)
            {
                switch (type.storageLimit)
                {
                    case 0: // means: it can be stocked with infinitely large quantities!
                        return long.MaxValue;
                    case -1:
                        return PlayerInventoryModel.GetGlobalStorageCapacity() - current;
                    default:
                        return System.Math.Max(0L, type.storageLimit - current);
                }
            }

            return PlayerInventoryModel.GetGlobalStorageCapacity() - current;
        }

        /// <summary>
        /// Only buildings in the Idle or Upgrading state contribute capacity.
        /// </summary>
        private static void OnBuildingAdded(BuildingData buildingData)
        {
            if (buildingData.BuildingState == BuildingState.Idle ||
                buildingData.BuildingState == BuildingState.Upgrading)
                ApplyBuildingCapacity(buildingData, false);
        }

        /// <summary>
        /// Removal subtracts the building's current-stage capacity when it is Idle or Upgrading.
        /// </summary>
        private static void OnBuildingRemoved(BuildingData buildingData)
        {
            if (buildingData.BuildingState == BuildingState.Idle ||
                buildingData.BuildingState == BuildingState.Upgrading)
                ApplyBuildingCapacity(buildingData, true);
        }

        private static void OnBuildingStateChanged(BuildingData buildingData, BuildingState oldState)
        {
            // Capacity is added only when a building moves from a state outside Idle and Upgrading
            // into one of them. Moves between Idle and Upgrading add nothing.
            if ((oldState == BuildingState.Idle || oldState == BuildingState.Upgrading) == false)
                if (buildingData.BuildingState == BuildingState.Idle ||
                    buildingData.BuildingState == BuildingState.Upgrading)
                    ApplyBuildingCapacity(buildingData, false);
        }

        /// <summary>
        /// Applies the new stage's capacity minus the old stage's, but only when the difference is
        /// positive. Example: 200 to 300 adds 100.
        /// </summary>
        private static void OnBuildingLevelChanged(BuildingData buildingData, int oldLevel)
        {
            var buildingType = BalancingDataModel.GetBalancingData<buildingType>(buildingData.XmlId);

            var oldStage = BuildingTypeExtensions.GetStageType(buildingType, oldLevel);
            var newStage = BuildingTypeExtensions.GetStageType(buildingType, buildingData.Level);

            var changedBy = newStage.storageCapacity - oldStage.storageCapacity;

            if (changedBy > 0)
            {
                PlayerInventoryModel.SetGlobalStorageCapacityFromBuildings(
                    PlayerInventoryModel.GetGlobalStorageCapacityFromBuildings() + changedBy);
            }
        }

        /// <summary>
        /// Adds the capacity of the building's current stage, or subtracts it when negate is true.
        /// A stage with zero capacity is skipped.
        /// </summary>
        private static void ApplyBuildingCapacity(BuildingData building, bool negate = false)
        {
            var buildingType =
                BalancingDataService.GetBalancingData<buildingType>(building.XmlId);
            var stageType =
                BuildingTypeExtensions.GetStageType(buildingType, building.Level);

            if (stageType.storageCapacity == 0)
                return;

            PlayerInventoryModel.SetGlobalStorageCapacityFromBuildings(
                PlayerInventoryModel.GetGlobalStorageCapacityFromBuildings() +
                (negate ? -stageType.storageCapacity : stageType.storageCapacity));
        }

        /// <summary>
        /// Rebuilds the building total from scratch over farms with an id below 20, counting Idle
        /// or Upgrading buildings at their current stage. A total of 0 is not written, so the
        /// stored value stays as it was.
        /// </summary>
        private static void OnBuildingsOverwritten(PELSALIA.AoK.Generated.Balancing.FarmsType farmId)
        {
            long newCapacity = 0;

            var farmArray = BalancingDataService.GetBalancingData<PELSALIA.AoK.Generated.Balancing.farmType>();

            foreach (farmType farmType in farmArray)
            {
                if (farmType.id >= 20)
                {
                    continue;
                }

                BuildingData[] buildings = BuildingGroundModel.GetAllBuildings(true, (PELSALIA.AoK.Generated.Balancing.FarmsType)farmType.id);
                if (buildings == null)
                {
                    continue;
                }

                for (int i = 0; i < buildings.Length; i++)
                {
                    if (buildings[i].BuildingState != BuildingState.Idle &&
                        buildings[i].BuildingState != BuildingState.Upgrading)
                    {
                        continue;
                    }

                    buildingType buildingType = BalancingDataService.GetBalancingData<buildingType>(buildings[i].XmlId);
                    stageType stageType = buildingType.GetStageType(buildings[i].Level);

                    newCapacity += stageType.storageCapacity;
                }
            }

            if (newCapacity != 0)
            {
                PlayerInventoryModel.SetGlobalStorageCapacityFromBuildings(newCapacity);
            }
        }

        public static void SetProfilePictureRange(IEnumerable<ProfilePictureAmountVO> profilePics) => PlayerInventoryModel.SetProfilePictureRange(profilePics);

        public static void SetProfilePicture(ProfilePictureAmountVO profilePic) => PlayerInventoryModel.SetProfilePicture(profilePic);

        /// <summary>
        /// Ids of 0 or less return null without a lookup. Ids with no balancing entry return null
        /// and log a warning.
        /// </summary>
        public static string GetProfilePictureAssetName(int profilePicId)
        {
            if (profilePicId <= 0)
                return null;

            var type =
                BalancingDataService.GetBalancingData<profilePictureType>(profilePicId);
            if (type == null)
            {
                GGLog.LogWarning("Tried getting an unknown profile picture id! Picture id: " + profilePicId,
                    LogMessageType.Inventory);
                return null;
            }

            return type.assetName;
        }

        public static int[] GetUnlockedProfilePicIds() => PlayerInventoryModel.GetUnlockedProfilePicIds();

        public static bool IsProfilePictureUnlocked(int profilePictureId)
        {
            return PlayerInventoryModel.IsProfilePictureUnlocked(profilePictureId);
        }

        private sealed class PlayerInventoryProvider : IInventoryProvider
        {
            public long GetValue(ResourcesType resourceType) => PlayerInventoryService.GetValue(resourceType);
        }

        #region Inventory provider

        /// <summary>
        /// Created on first access and then reused. It reads amounts through GetValue.
        /// </summary>
        public static IInventoryProvider InventoryProvider =>
            inventoryProvider ?? (inventoryProvider = new PlayerInventoryProvider());

        private static IInventoryProvider inventoryProvider;
        #endregion
    }
}
