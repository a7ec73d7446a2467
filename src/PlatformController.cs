/*
 * Keeps a floor platform object under each building whose footprint is large enough, for the farm
 * currently shown. It follows BuildingService add, remove and overwrite events and rebuilds every
 * platform on Start or when the current farm is overwritten. A platform is loaded from an asset
 * bundle by footprint size, which takes two passes: CreatePlatform starts the load, and the load
 * callback stores the instance and calls CreatePlatform again to place it. Buildings whose iso
 * object is not there yet are retried from Update for a limited number of frames. Update also
 * moves platforms whose building transform has changed.
 */
using System.Collections.Generic;
using UnityEngine;
using IsoTools;

namespace PELSALIA.AoK
{
    public class PlatformController : MonoBehaviour
    {
        /// <summary>
        /// A building is skipped only when both extents are below these values. With (2,2), a 1x3
        /// building still gets a platform and a 1x1 does not.
        /// </summary>
        [SerializeField] private Vector2 minVisiblePlatformSize;
        
        private BuildingController buildingController;
        private GhostBuildingController ghostBuildingController;

        /// <summary>
        /// Maps building id to its platform instance.
        /// </summary>
        private readonly Dictionary<int, GameObject> buildingPlatforms = new Dictionary<int, GameObject>();
        /// <summary>
        /// Iso buildings whose platforms are placed, walked by Update to follow movement.
        /// </summary>
        private readonly List<IsoBuildingComponent> buildingComponents = new List<IsoBuildingComponent>();
        /// <summary>
        /// Maps building id to the number of frames spent waiting for its iso object.
        /// </summary>
        private readonly Dictionary<int, int> missingBuildingComponents = new Dictionary<int, int>();

        /// <summary>
        /// A negative x scale mirrors the platform for rotated buildings.
        /// </summary>
        private readonly Vector3 rotatedScale = new Vector3(-1, 1, 1);
        private readonly Vector3 notRotatedScale = new Vector3(1, 1, 1);

        private void OnEnable()
        {
            BuildingService.BuildingAdded += OnBuildingAdded;
            BuildingService.BuildingRemoved += OnBuildingRemoved;
            BuildingService.BuildingsOverwritten += OnBuildingsOverwritten;
            
            MovementService.BuildingVisibilityChanged += OnBuildingVisibilityChanged;
        }

        private void OnDisable()
        {
            BuildingService.BuildingAdded -= OnBuildingAdded;
            BuildingService.BuildingRemoved -= OnBuildingRemoved;
            BuildingService.BuildingsOverwritten -= OnBuildingsOverwritten;
            
            MovementService.BuildingVisibilityChanged -= OnBuildingVisibilityChanged;
        }

        private void OnBuildingVisibilityChanged(int buildingId, bool visible)
        {
            if (buildingPlatforms.TryGetValue(buildingId, out GameObject platform))
                platform.SetActive(visible);
        }

        private void Start()
        {
            buildingController = SceneInfoService.Get<BuildingController>();
            
            UpdatePlatforms();
        }

        private void OnBuildingAdded(BuildingData building)
        {
            CreatePlatform(building);
        }

        private void OnBuildingRemoved(BuildingData building)
        {
            RemovePlatform(building);
        }

        private void OnBuildingsOverwritten(Generated.Balancing.FarmsType farmType)
        {
            if (farmType == FarmService.CurrentFarmType)
                UpdatePlatforms();
        }

        private void UpdatePlatforms()
        {
            // The controller may not have been registered at Start, so it is looked up again.
            // Without it nothing can be placed.
            if (buildingController == null)
            {
                buildingController = SceneInfoService.Get<BuildingController>();
                if (buildingController == null)
                    return;
            }

            // Every existing platform is destroyed before the rebuild, so none from a previously
            // shown farm remains.
            buildingComponents.Clear();
            
            foreach (KeyValuePair<int, GameObject> kvp in buildingPlatforms)
                Destroy(kvp.Value);
            
            buildingPlatforms.Clear();
            
            foreach (BuildingData building in BuildingService.GetAllBuildings(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType))
            {
                // Entries with BuildingId 0 get no platform.
                if (building.BuildingId == 0)
                    continue;
                
                CreatePlatform(building);
            }
        }

        private void GetPlatform(BuildingData buildingData)
        {
            // For example, extents 2 and 3 load "buildingPlatform_2x3". If the load fails, a
            // warning is logged and the building stays without a platform.
            string platformName = $"buildingPlatform_{buildingData.XExtent}x{buildingData.YExtent}";
            AssetBundleService.Get<GameObject>(platformName).Then(
                assetGameObject => OnPlatformWasLoaded(assetGameObject, buildingData),
                ex => GGLog.LogWarning($"Can't load platform asset '{platformName}'. Check your asset bundle assignments.\nException: {ex}", LogMessageType.Assets)
            );
        }

        private void OnPlatformWasLoaded(GameObject platformAsset, BuildingData buildingData)
        {
            GameObject platform = Instantiate(platformAsset);
            // The instance is stored before the second CreatePlatform call, so that call takes the
            // placing branch instead of loading again.
            buildingPlatforms[buildingData.BuildingId] = platform;
            CreatePlatform(buildingData);
        }
        
        private void CreatePlatform(BuildingData buildingData)
        {
            if (buildingData.XExtent < minVisiblePlatformSize.x && buildingData.YExtent < minVisiblePlatformSize.y)
                return;

            // building data gets added before their ios is loaded
            if (buildingController.TryGetIsoBuilding(buildingData.BuildingId, out IsoBuildingComponent isoBuilding))
            {
                // With no stored platform this starts the async load, and this method runs again
                // once the asset has arrived.
                if (buildingPlatforms.TryGetValue(buildingData.BuildingId, out GameObject platform))
                {
                    buildingComponents.Add(isoBuilding);
                    UpdatePlatformPosition(buildingData, isoBuilding, platform);
                    
                    // Activation here shows the platform even if a visibility event hid it
                    // earlier.
                    platform.SetActive(true);
                }
                else
                {
                    GetPlatform(buildingData);
                }
            }
            else
            {
                // The id is queued with attempt count 1, and Update retries it.
                missingBuildingComponents[buildingData.BuildingId] = 1;
            }
        }

        private void UpdatePlatformPosition(BuildingData buildingData, Component isoBuildingComponent, GameObject platform)
        {
            // The grid position is converted at height 0. Depth is then copied from the building
            // so the platform sorts with it.
            Vector3 position = IsoWorld.Instance.IsoToScreen(new Vector3(buildingData.GridPosition.x, buildingData.GridPosition.y, 0));
            position.z = isoBuildingComponent.transform.position.z;
            platform.transform.position = position;
            
            platform.transform.localScale = buildingData.IsRotated ? rotatedScale : notRotatedScale;
        }

        private void RemovePlatform(BuildingData building)
        {
            // The same size filter as CreatePlatform, so buildings that never got a platform are
            // ignored.
            if (building.XExtent < minVisiblePlatformSize.x && building.YExtent < minVisiblePlatformSize.y)
                return;
            
            for (int i = 0; i < buildingComponents.Count; i++)
            {
                if (buildingComponents[i].BuildingData.BuildingId == building.BuildingId)
                {
                    buildingComponents.RemoveAt(i);
                    break;
                }
            }
                
            if (!buildingPlatforms.TryGetValue(building.BuildingId, out GameObject platform))
                return;
            
            Destroy(platform);
            buildingPlatforms.Remove(building.BuildingId);
        }

        private void Update()
        {
            for (int i = 0; i < buildingComponents.Count; i++)
            {
                IsoBuildingComponent buildingComponent = buildingComponents[i];

                // Only buildings whose transform reports a change are repositioned.
                if (!buildingComponent.transform.hasChanged)
                    continue;
                
                if (!buildingPlatforms.TryGetValue(buildingComponent.BuildingData.BuildingId, out GameObject buildingPlatform))
                    continue;
                
                UpdatePlatformPosition(buildingComponent.BuildingData, buildingComponent, buildingPlatform);
            }

            if (missingBuildingComponents.Count > 0)
            {
                List<int> idsToRemove = new List<int>();
                // The keys are copied so the dictionary can be written during the loop. Removals
                // are applied after it.
                List<int> missingIds = new List<int>(missingBuildingComponents.Keys);
                
                foreach (int missingId in missingIds)
                {
                    if (buildingController.TryGetIsoBuilding(missingId, out IsoBuildingComponent iso))
                    {
                        idsToRemove.Add(missingId);
                        // Once the iso object exists, placement goes through CreatePlatform, which
                        // may start the load if no platform is stored.
                        CreatePlatform(iso.BuildingData);
                    }
                    else
                    {
                        int attempts = missingBuildingComponents[missingId];
                        // Counting starts at 1 and grows by one per failed frame, so an id is
                        // dropped on its 31st failed check.
                        if (attempts > 30)
                            idsToRemove.Add(missingId);
                        
                        missingBuildingComponents[missingId] = attempts + 1;
                    }
                }

                if (idsToRemove.Count > 0)
                {
                    for (int i = 0; i < idsToRemove.Count; i++)
                        missingBuildingComponents.Remove(idsToRemove[i]);
                }
            }
        }
    }
}
