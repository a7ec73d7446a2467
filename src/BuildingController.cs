/*
 * Keeps one IsoBuildingComponent view for each building of the current farm, keyed by building id
 * and built from a single base prefab. Init creates the views, Clear destroys them, and a farm
 * switch or overwrite runs both to rebuild the set. While the component is enabled it follows
 * building, production, movement, preview, settings and selection events. Each handler finds the
 * view by id, updates it, then refreshes its indicator and particles. Update polls once a second,
 * checking only the building whose production ends soonest, the half-time list and the one tracked
 * construction timer.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using Vector3 = UnityEngine.Vector3;

namespace PELSALIA.AoK
{
	public sealed class BuildingController : MonoBehaviour
	{
		[SerializeField]
		private IsoBuildingComponent baseBuildingPrefab = null;
		[SerializeField]
		private PreviewBuilding previewBuilding = null;

		/// <summary>
		/// Real-time deadline for the next poll in Update; it starts at 0, so the first frame polls
		/// at once.
		/// </summary>
		private float                     updateTime;
		/// <summary>
		/// View of the building whose production ends soonest on the current farm, as reported by
		/// ProductionService; it is null when there is no such production or no view with that id.
		/// </summary>
		private IsoBuildingComponent      shortestTimeProductionBuilding;
		/// <summary>
		/// Only one construction or upgrade timer is watched at a time; a building that later
		/// enters Constructing or Upgrading replaces this reference.
		/// </summary>
		private IsoBuildingComponent      underConstructionBuilding;
		/// <summary>
		/// Views keyed by BuildingId; Dictionary.Add throws on an id already present, so Init must
		/// only run on an emptied dictionary.
		/// </summary>
		private readonly Dictionary<int,  IsoBuildingComponent> buildings               = new Dictionary<int,                      IsoBuildingComponent>();
		/// <summary>
		/// Views with a half production step that have not yet reached ProductionState.Half;
		/// UpdateNeededBuildings drops them once they do.
		/// </summary>
		private readonly List<IsoBuildingComponent>             halfTimeProductionBuildings = new List<IsoBuildingComponent>();

		/// <summary>
		/// Last selection received, kept so a later null selection can deselect that building.
		/// </summary>
		private BuildingData selectedBuilding;

		/// <summary>
		/// ProductionFinished shares the update handler, and ConstructionSkipped and
		/// UpgradeFinished share the state handler, because each delivers data that needs the same
		/// refresh.
		/// </summary>
		private void OnEnable()
		{
			SceneInfoService.Register(this);

			SettingsService.SettingChanged        += OnSettingsChanged;
			BuildingService.BuildingStateChanged  += OnBuildingStateChanged;
			BuildingService.BuildingAdded         += OnBuildingAdded;
			BuildingService.BuildingRemoved       += OnBuildingRemoved;
			BuildingService.BuildingsOverwritten  += OnBuildingsOverwritten;
			
			FarmService.CurrentFarmSwitched += OnFarmSwitched;
			
			ProductionService.ProductionAdded      += OnProductionAdded;
			ProductionService.ProductionRemoved    += OnProductionRemoved;
			ProductionService.ProductionUpdated    += OnProductionUpdated;
			ProductionService.ProductionFinished   += OnProductionUpdated;
			BuildingService.ConstructionSkipped    += OnBuildingStateChanged;
			BuildingService.UpgradeFinished        += OnBuildingStateChanged;
			BuildingService.PositionChanged        += OnBuildingPositionChanged;
			MovementService.BuildingVisibilityChanged += OnBuildingVisibilityChanged;
			BuildingService.PreviewShow            += OnPreviewShow;
			BuildingService.PreviewHide            += OnPreviewHide;

			BuildingService.SelectedBuildingChanged += OnSelectedBuildingChanged;
			ProductionService.ProductionCollected += OnProductionCollected;
		}

		/// <summary>
		/// Unsubscribes the exact set added in OnEnable and then destroys every view through Clear.
		/// </summary>
		private void OnDisable()
		{
			SceneInfoService.Remove<BuildingController>();
			
			SettingsService.SettingChanged        -= OnSettingsChanged;
			BuildingService.BuildingStateChanged  -= OnBuildingStateChanged;
			BuildingService.BuildingAdded         -= OnBuildingAdded;
			BuildingService.BuildingRemoved       -= OnBuildingRemoved;
			BuildingService.BuildingsOverwritten  -= OnBuildingsOverwritten;
			
			FarmService.CurrentFarmSwitched -= OnFarmSwitched;
			
			ProductionService.ProductionAdded      -= OnProductionAdded;
			ProductionService.ProductionRemoved    -= OnProductionRemoved;
			ProductionService.ProductionUpdated    -= OnProductionUpdated;
			ProductionService.ProductionFinished   -= OnProductionUpdated;
			BuildingService.ConstructionSkipped    -= OnBuildingStateChanged;
			BuildingService.UpgradeFinished        -= OnBuildingStateChanged;
			BuildingService.PositionChanged        -= OnBuildingPositionChanged;
			MovementService.BuildingVisibilityChanged -= OnBuildingVisibilityChanged;
			BuildingService.PreviewShow            -= OnPreviewShow;
			BuildingService.PreviewHide            -= OnPreviewHide;

			BuildingService.SelectedBuildingChanged -= OnSelectedBuildingChanged;
			ProductionService.ProductionCollected -= OnProductionCollected;

			Clear();
		}

		private void Start()
		{
			if(previewBuilding != null)
			{
				previewBuilding.gameObject.SetActive(false);
			}

			// Long taps are enabled by default; callers can turn them off through
			// IsLongPressEnable.
			IsLongPressEnable = true;
		}

		private void Update()
		{
			// The difference goes negative once the deadline has passed, which throttles this work
			// to about once per second.
			if((updateTime - TimeUtil.RealTimeSinceStartup) < 0)
			{
				if(shortestTimeProductionBuilding != null)
				{
					UpdateNeededBuildings();
				}

				if(underConstructionBuilding != null)
				{
					var buildingData = underConstructionBuilding.BuildingData;
					var constructionData = BuildingService.GetConstructionData(buildingData.IsMyPlayer,
						buildingData.FarmType, buildingData.BuildingId);
					// Missing construction data or a missing timer skips the check. When the timer
					// reaches 0 or less, the view is marked as ran out and refreshed, and tracking
					// stops before the service is told that construction has finished.
					if(constructionData?.RemainingTime != null && constructionData.RemainingTime.RemainingTime <= 0)
					{
						buildingData.StateRanOut = true;
						underConstructionBuilding.UpdateBuilding(buildingData);
						underConstructionBuilding = null;

						BuildingService.ConstructionFinished(buildingData.IsMyPlayer, buildingData.FarmType, buildingData.BuildingId);
					}
				}

				// For example, a poll at 100.3 seconds sets the next poll to 101.3 seconds.
				updateTime = 1 + TimeUtil.RealTimeSinceStartup;
			}
		}

		/// <summary>
		/// Does nothing if there is no current farm or no building data, and logs an error if the
		/// prefab is unset. Otherwise it creates a view for every building and then picks the
		/// shortest production. Call it only after Clear, because a second pass would add duplicate
		/// ids.
		/// </summary>
		public void Init()
		{
			var farmData = FarmService.CurrentFarm;
			if (farmData == null)
			{
				return;
			}
			
			var buildingDataFromCurrentFarm = BuildingService.GetAllBuildings(farmData.IsMyPlayer, farmData.FarmType);
			if (buildingDataFromCurrentFarm == null)
			{
				return;
			}
			
			if (baseBuildingPrefab == null)
			{
				GGLog.LogError("BuildingController - No base building prefab defined!", LogMessageType.Assets);
				return;
			}
			
			// Buildings are taken in the order the service returns them; the last one found
			// constructing or upgrading becomes the tracked construction building.
			for (int i = 0; i < buildingDataFromCurrentFarm.Length; i++)
			{
				OnBaseBuildingLoaded(baseBuildingPrefab, buildingDataFromCurrentFarm[i]);
			}
			
			UpdateShortestProductionBuilding();
		}

		/// <summary>
		/// Destroys all views, drops their event handlers and empties the half-time list; the
		/// tracked shortest production and construction references are left as they are.
		/// </summary>
		private void Clear()
		{
			// Null entries are skipped; views already destroyed elsewhere compare equal to null
			// under Unity's object equality.
			foreach(IsoBuildingComponent building in buildings.Values)
			{
				if(building != null)
				{
					building.BuildingTapped      -= OnBuildingTapped;
					building.BuildingLoaded      -= OnBuildingLoaded;
					building.BuildingLongTapped  -= OnBuildingLongTapped;
					Object.Destroy(building.gameObject);
				}
			}
			buildings.Clear();
			halfTimeProductionBuildings.Clear();
		}

		/// <summary>
		/// Advances the production state of the half-time buildings and of the shortest production
		/// building. When the shortest one finishes, every view is rechecked and a new shortest is
		/// chosen.
		/// </summary>
		private void UpdateNeededBuildings()
		{
			// Iterates backwards because entries are removed from the list during the loop.
			for (int index = halfTimeProductionBuildings.Count - 1; index >= 0; index--)
			{
				IsoBuildingComponent halfTimeProductionBuilding = halfTimeProductionBuildings[index];
				// A building that has reached Half leaves the list without another refresh. A
				// building still short of Half is refreshed only when UpdateState reports a
				// change.
				if (halfTimeProductionBuilding.CurrentProductionState == ProductionState.Half)
				{
					halfTimeProductionBuildings.Remove(halfTimeProductionBuilding);
				}
				else if (halfTimeProductionBuilding.UpdateState())
				{
					CheckIndicators(halfTimeProductionBuilding, halfTimeProductionBuilding.BuildingData, halfTimeProductionBuilding.ProductionData);
				}
			}

			if (shortestTimeProductionBuilding != null)
			{
				if (shortestTimeProductionBuilding.UpdateState())
				{
					CheckIndicators(shortestTimeProductionBuilding, shortestTimeProductionBuilding.BuildingData, shortestTimeProductionBuilding.ProductionData);
				}

				// Reaching Done triggers a full pass, because other buildings may have finished in
				// the same second. The next shortest is picked only after that pass.
				if (shortestTimeProductionBuilding.CurrentProductionState == ProductionState.Done)
				{
					UpdateAllProductionStates();

					UpdateShortestProductionBuilding();
					
					AudioService.PlayInteractionSound(InteractionSoundType.ProductionIsReady);
				}
			}
		}
		
		/// <summary>
		/// Ids without a view are ignored. Constructing or Upgrading makes this view the watched
		/// one. Any other state stops watching it, but only if it is the currently tracked
		/// building.
		/// </summary>
		private void OnBuildingStateChanged(BuildingData building)
		{
			if(buildings.TryGetValue(building.BuildingId, out var component))
			{
				if(building.BuildingState == BuildingState.Constructing || building.BuildingState == BuildingState.Upgrading)
				{
					underConstructionBuilding = component;
				}
				else if(underConstructionBuilding != null && underConstructionBuilding.BuildingData.BuildingId == component.BuildingData.BuildingId)
				{
					underConstructionBuilding = null;
				}

				component.UpdateBuilding(building);
				CheckIndicators(component, building, component.ProductionData);
			}
		}
		
		/// <summary>
		/// After a move, the indicator, chimney smoke and boost particle are re-placed from the new
		/// grid position and rotation.
		/// </summary>
		private void OnBuildingPositionChanged(BuildingData buildingData, bool oldRotationValue,
			IntVector2 oldPosition)
		{
			if (buildings.TryGetValue(buildingData.BuildingId, out var foundBuilding))
			{
				foundBuilding.UpdatePosition(buildingData.GridPosition, buildingData.IsRotated);
				CheckIndicators(foundBuilding, buildingData, foundBuilding.ProductionData);

				ShowChimneySmoke(foundBuilding, buildingData);

				UpdateBoostParticle(buildingData, foundBuilding.ProductionData);
			}
		}
		
		/// <summary>
		/// An overwrite for a farm that is not being shown is ignored; one for the current farm
		/// rebuilds all views.
		/// </summary>
		private void OnBuildingsOverwritten(FarmsType farmId)
		{
			if (farmId != FarmService.CurrentFarmType)
			{
				return;
			}
			
			Clear();
			Init();
		}

		private void OnFarmSwitched(FarmData farmData)
		{
			Clear();
			Init();
		}

		/// <summary>
		/// Chooses one of three outcomes. A production indicator shows when there is no production
		/// or its time is used up, and the building can produce and is Idle. A construction
		/// indicator shows while constructing, upgrading or demolishing, if construction data
		/// exists. Otherwise the indicator is deactivated. For example, an Idle producer with 0
		/// seconds left gets the production indicator; with 30 seconds left its indicator is
		/// deactivated.
		/// </summary>
		private static void CheckIndicators(IIndicatorObject building, BuildingData buildingData, ProductionData production)
		{
			if ((production == null || production.RemainingTime.RemainingTime <= 0) &&
			    buildingData.CanProduce && buildingData.BuildingState == BuildingState.Idle)
			{
				IndicatorService.ShowIndicatorForProduction(building, production, buildingData);
			}
			else if (buildingData.BuildingState == BuildingState.Constructing || buildingData.BuildingState == BuildingState.Upgrading || buildingData.BuildingState == BuildingState.Demolishing)
			{
				var constructionData = BuildingService.GetConstructionData(buildingData.IsMyPlayer, buildingData.FarmType, buildingData.BuildingId);
				if (constructionData != null)
				{
					IndicatorService.ShowIndicatorForConstruction(building, constructionData);

					// When the restricted feature is set, the indicator is wiggled with -1 right
					// after being shown.
					if (FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.BuildingIndicatorWiggleDisable))
					{
						IndicatorService.WiggleIndicator(building, -1);
					}
				}
				else
				{
					IndicatorService.DeactivateIndicator(building);
				}
			}
			else
			{
				IndicatorService.DeactivateIndicator(building);
			}
		}

		/// <summary>
		/// Always hides the old boost particle first, then shows it again only when a booster id
		/// greater than 0 is set. Repeated calls therefore never stack particles.
		/// </summary>
		private static void UpdateBoostParticle(BuildingData buildingData, ProductionData productionData)
		{
			if (buildingData != null)
			{
				ParticleService.HideParticle(buildingData.BuildingId, ParticleType.BoostAcre);
			}
			
			if (productionData != null && productionData.BoosterId > 0)
			{
				ParticleService.ShowParticle(buildingData, ParticleType.BoostAcre);
			}
		}

		/// <summary>
		/// Hides any existing smoke and then shows it again only for AlwaysAnimate chimneys. Views
		/// without a loaded BuildingComponent are skipped entirely.
		/// </summary>
		private static void ShowChimneySmoke(IsoBuildingComponent building, BuildingData buildingData)
		{
			if(building != null && building.BuildingComponent != null)
			{
				ParticleService.HideParticle(buildingData.BuildingId, ParticleType.ChimneySmoke);

				var chimneySmokeType = building.BuildingComponent.ChimneySmoke;
				if (chimneySmokeType == ChimneySmokeType.AlwaysAnimate)
				{
					var position = building.BuildingComponent.ChimneyPositionOffset;
					// Mirrors the offset for rotated buildings. For example, an offset of (0.4,
					// 1.2) becomes (-0.4, 1.2) before the building's world position is added.
					if (building.BuildingData.IsRotated)
					{
						position.x = -position.x;
					}

					position += building.transform.position;
					ParticleService.ShowParticle(buildingData.BuildingId, ParticleType.ChimneySmoke, position);
				}
			}
		}

		/// <summary>
		/// Hidden buildings also lose their particles; when a building is shown again, smoke and
		/// boost are rebuilt from its current data.
		/// </summary>
		private void OnBuildingVisibilityChanged(int buildingId, bool visible)
		{
			if (buildings.TryGetValue(buildingId, out var foundBuilding))
			{
				foundBuilding.gameObject.SetActive(visible);
				if (visible)
				{
					ShowChimneySmoke(foundBuilding, foundBuilding.BuildingData);
					UpdateBoostParticle(foundBuilding.BuildingData, foundBuilding.ProductionData);
				}
				else
				{
					ParticleService.HideParticle(buildingId, ParticleType.ChimneySmoke);
					ParticleService.HideParticle(buildingId, ParticleType.BoostAcre);
				}
			}
		}

		/// <summary>
		/// Only events for the current farm type are handled. The view is removed from both
		/// collections, its handlers and effects are released, and construction tracking is cleared
		/// if it pointed here, all before the object is destroyed.
		/// </summary>
		private void OnBuildingRemoved(BuildingData buildingData)
		{
			if (buildingData.FarmType != FarmService.CurrentFarmType)
			{
				return;
			}

			if (buildings.TryGetValue(buildingData.BuildingId, out var foundBuilding))
			{
				buildings.Remove(buildingData.BuildingId);
				halfTimeProductionBuildings.Remove(foundBuilding);
				
				foundBuilding.BuildingTapped -= OnBuildingTapped;
				foundBuilding.BuildingLoaded -= OnBuildingLoaded;
				foundBuilding.BuildingLongTapped -= OnBuildingLongTapped;
				
				IndicatorService.DeactivateIndicator(foundBuilding);
				ParticleService.HideParticle(buildingData.BuildingId, ParticleType.ChimneySmoke);
				ParticleService.HideParticle(buildingData.BuildingId, ParticleType.BoostAcre);
				
				if (underConstructionBuilding != null && underConstructionBuilding.BuildingData.BuildingId == foundBuilding.BuildingData.BuildingId)
				{
					underConstructionBuilding = null;
				}
				
				Object.Destroy(foundBuilding.gameObject);
			}
		}

		/// <summary>
		/// Buildings without a grid position get no view yet; each added view triggers a new
		/// shortest-production choice.
		/// </summary>
		private void OnBuildingAdded(BuildingData buildingData)
		{
			if (buildingData.FarmType != FarmService.CurrentFarmType)
			{
				return;
			}

			// only add buildings that were built
			// storages for after instance-load
			if (buildingData.HasPosition)
			{
				OnBaseBuildingLoaded(baseBuildingPrefab, buildingData);
				UpdateShortestProductionBuilding();
			}
		}

		/// <summary>
		/// The view is updated first so HasHalfProduction and CurrentProductionState reflect the
		/// new data before the half-time list check. The shortest production is recalculated even
		/// when no view matches.
		/// </summary>
		private void OnProductionAdded(ProductionData productionData)
		{
			if (!IsProductionForMyCurrentFarm(productionData))
			{
				return;
			}

			if (buildings.TryGetValue(productionData.BuildingId, out var currentBuilding))
			{
				currentBuilding.UpdateProduction(productionData);

				if (currentBuilding.HasHalfProduction && currentBuilding.CurrentProductionState != default(ProductionState))
				{
					halfTimeProductionBuildings.Add(currentBuilding);
				}

				CheckIndicators(currentBuilding, currentBuilding.BuildingData, productionData);
				UpdateBoostParticle(currentBuilding.BuildingData, productionData);
				
				// On Started, the indicator that CheckIndicators may have just shown is turned off
				// and the production sound is played.
				if (productionData.ProductionState == ProductionState.Started)
				{
					AudioService.PlayInteractionSound(IsoBuildingComponent.ProductionSoundType);
					IndicatorService.DeactivateIndicator(currentBuilding);
				}
			}

			UpdateShortestProductionBuilding();
		}

		/// <summary>
		/// Also handles ProductionFinished; the ready sound plays for Done whether or not a
		/// matching view exists.
		/// </summary>
		private void OnProductionUpdated(ProductionData productionData)
		{
			if (!IsProductionForMyCurrentFarm(productionData))
			{
				return;
			}

			if (buildings.TryGetValue(productionData.BuildingId, out var currentBuilding))
			{
				currentBuilding.UpdateProduction(productionData);
				UpdateBoostParticle(currentBuilding.BuildingData, productionData);
				CheckIndicators(currentBuilding, currentBuilding.BuildingData, productionData);
			}

			UpdateShortestProductionBuilding();

			if (productionData.ProductionState == ProductionState.Done)
			{
				AudioService.PlayInteractionSound(InteractionSoundType.ProductionIsReady);
			}
		}
		
		/// <summary>
		/// Requires both the owning player flag and the farm type to match the current farm, so
		/// data for the same farm type of another player is ignored.
		/// </summary>
		private static bool IsProductionForMyCurrentFarm(BasicData productionData)
		{
			return productionData.IsMyPlayer == FarmService.CurrentFarm.IsMyPlayer &&
			       productionData.FarmType == FarmService.CurrentFarmType;
		}

		/// <summary>
		/// Asks the service for the soonest-ending production of the current farm and keeps the
		/// view only if one exists for that building id.
		/// </summary>
		private void UpdateShortestProductionBuilding()
		{
			var productionData = ProductionService.GetShortestProductionDataByFarmType(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType);
			if (productionData != null && buildings.TryGetValue(productionData.BuildingId, out var building))
			{
				shortestTimeProductionBuilding = building;
			}
			else
			{
				shortestTimeProductionBuilding = null;
			}
		}

		/// <summary>
		/// Clears the view's production and indicator, and drops it from the half-time list, so
		/// polling no longer touches it.
		/// </summary>
		private void OnProductionRemoved(bool isMyPlayer, FarmsType farmId, int buildingId)
		{
			if (isMyPlayer != FarmService.CurrentFarm.IsMyPlayer || farmId != FarmService.CurrentFarmType)
			{
				return;
			}

			if (buildings.TryGetValue(buildingId, out var currentBuilding))
			{
				currentBuilding.UpdateProduction(null);
				halfTimeProductionBuildings.Remove(currentBuilding);

				UpdateBoostParticle(currentBuilding.BuildingData, null);
				CheckIndicators(currentBuilding, currentBuilding.BuildingData, null);
			}

			UpdateShortestProductionBuilding();
		}

		/// <summary>
		/// Instantiates the shared prefab and hooks its events. The view is registered under its id
		/// before Initialize runs with the building data and any existing production. Its half-time
		/// and construction tracking are then set from the initialized state.
		/// </summary>
		private void OnBaseBuildingLoaded(IsoBuildingComponent asset, BuildingData buildingData)
		{
			var isoBuildingComponent = Instantiate(asset);
			
			isoBuildingComponent.BuildingTapped += OnBuildingTapped;
			isoBuildingComponent.BuildingLongTapped += OnBuildingLongTapped;
			isoBuildingComponent.BuildingLoaded += OnBuildingLoaded;
			// Destroyed is subscribed only here; its handler unhooks itself and the other three
			// events.
			isoBuildingComponent.Destroyed += OnBuildingDestroyed;
			buildings.Add(buildingData.BuildingId, isoBuildingComponent);
			var productionData = ProductionService.GetProductionData(buildingData.IsMyPlayer, buildingData.FarmType, buildingData.BuildingId);

			isoBuildingComponent.Initialize(buildingData, productionData);

			if (isoBuildingComponent.HasHalfProduction && isoBuildingComponent.CurrentProductionState != default(ProductionState))
			{
				halfTimeProductionBuildings.Add(isoBuildingComponent);
			}

			if (buildingData.BuildingState == BuildingState.Constructing || buildingData.BuildingState == BuildingState.Upgrading)
			{
				underConstructionBuilding = isoBuildingComponent;
			}
			
			UpdateBoostParticle(buildingData, productionData);
		}

		/// <summary>
		/// Runs when a view reports its own destruction; it unhooks every handler and turns its
		/// indicator off.
		/// </summary>
		private void OnBuildingDestroyed(IsoBuildingComponent building, BuildingData buildingData)
		{
			building.BuildingTapped -= OnBuildingTapped;
			building.BuildingLongTapped -= OnBuildingLongTapped;
			building.BuildingLoaded -= OnBuildingLoaded;
			building.Destroyed -= OnBuildingDestroyed;
			IndicatorService.DeactivateIndicator(building);
		}

		/// <summary>
		/// Runs once a view has finished loading its visuals. It fetches the latest production from
		/// the service and then shows the indicator, smoke and boost particle for it.
		/// </summary>
		private static void OnBuildingLoaded(IsoBuildingComponent building, BuildingData buildingData)
		{
			var productionData = ProductionService.GetProductionData(buildingData.IsMyPlayer, buildingData.FarmType, buildingData.BuildingId);
			CheckIndicators(building, buildingData, productionData);
			ShowChimneySmoke(building, buildingData);
			UpdateBoostParticle(buildingData, productionData);
		}

		private static void OnBuildingTapped(IsoBuildingComponent building)
		{
			FarmStateService.ExecuteBuildingClickBehaviour(building);
		}
		
		/// <summary>
		/// Long taps are forwarded only while IsLongPressEnable is true; plain taps are always
		/// forwarded.
		/// </summary>
		private void OnBuildingLongTapped(IsoBuildingComponent building)
		{
			if (IsLongPressEnable)
			{
				FarmStateService.ExecuteBuildingLongTapBehaviour(building);
			}
		}
		
		/// <summary>
		/// Only this controller can read the flag; other code can only set it.
		/// </summary>
		public bool IsLongPressEnable { private get; set; }

		/// <summary>
		/// Applies the same ground visibility to every current view.
		/// </summary>
		public void SetGroundVisibility(bool isVisible)
		{
			foreach (var building in buildings)
			{
				building.Value.SetGroundVisibility(isVisible);
			}
		}

		/// <summary>
		/// Expects previewBuilding to be assigned; Start only guards against null when hiding it.
		/// </summary>
		private void OnPreviewShow(buildingType buildingType, Vector2 tileStartPosition, bool isRotate)
		{
			previewBuilding.SetBuilding(buildingType, tileStartPosition, isRotate);
			previewBuilding.gameObject.SetActive(true);
		}

		private void OnPreviewHide()
		{
			previewBuilding.gameObject.SetActive(false);
		}

		/// <summary>
		/// On resume, pauseStatus is false, and the production states are advanced immediately
		/// instead of waiting for the next one-second tick.
		/// </summary>
		private void OnApplicationPause(bool pauseStatus)
		{
			if(!pauseStatus)
			{
				UpdateNeededBuildings();
			}
		}

		/// <summary>
		/// Advances every view's production state and rechecks indicators only for views whose
		/// state actually changed.
		/// </summary>
		private void UpdateAllProductionStates()
		{
			foreach (var building in buildings.Values)
			{
				if (building.UpdateState())
				{
					CheckIndicators(building, building.BuildingData, building.ProductionData);
				}
			}
		}

		/// <summary>
		/// Turning animations on restores both smoke and boost particles; turning them off hides
		/// only chimney smoke.
		/// </summary>
		private void OnSettingsChanged(GameSettings setting, bool value)
		{
			if (setting == GameSettings.SettingsAnimations)
			{
				foreach (var building in buildings.Values)
				{
					if (value)
					{
						ShowChimneySmoke(building, building.BuildingData);
						UpdateBoostParticle(building.BuildingData, building.ProductionData);
					}
					else
					{
						ParticleService.HideParticle(building.BuildingData.BuildingId, ParticleType.ChimneySmoke);
					}
				}
			}
		}

		public bool TryGetIsoBuilding(int id, out IsoBuildingComponent component)
		{
			return buildings.TryGetValue(id, out component);
		}
		
		/// <summary>
		/// A null selection deselects the previously stored building, if there is one. A non-null
		/// selection selects the new one. The stored selection is updated last either way.
		/// </summary>
		private void OnSelectedBuildingChanged(BuildingData buildingData)
		{
			if (buildingData == null)
			{
				if (selectedBuilding != null)
				{
					UpdateSelectedBuilding(selectedBuilding, false);
				}
			}
			else
			{
				UpdateSelectedBuilding(buildingData, true);
			}

			selectedBuilding = buildingData;
		}

		/// <summary>
		/// Does nothing when there is no view for the id or its BuildingComponent is not loaded
		/// yet.
		/// </summary>
		private void UpdateSelectedBuilding(BuildingData buildingData, bool selected)
		{
			if(buildings.TryGetValue(buildingData.BuildingId, out var foundBuilding))
			{
				if(foundBuilding.BuildingComponent == null)
				{
					return;
				}

				var configuration = Configurations.FarmAssetConfiguration.BuildingSelectionConfiguration;
				if(selected)
				{
					// Select sprite
					BuildingSelectionUtility.Select(configuration, foundBuilding.BuildingComponent.spriteRenderer, foundBuilding.BuildingComponent.FenceRenderer);
					
					// Play animation
					BuildingSelectionUtility.Animate(configuration, foundBuilding.BuildingTransform, foundBuilding.BasementTransform);
				}
				else
				{
					BuildingSelectionUtility.DeSelect(configuration, foundBuilding.BuildingComponent.spriteRenderer, foundBuilding.BuildingComponent.FenceRenderer);
				}
			}
		}

		/// <summary>
		/// Reuses the selection animation helper with the collect configuration for the collected
		/// building's view.
		/// </summary>
		private void OnProductionCollected(ProductionData productionData)
		{
			if(productionData != null && buildings.TryGetValue(productionData.BuildingId, out var foundBuilding))
			{
				var configuration = Configurations.FarmAssetConfiguration.BuildingProductionCollectAnimationConfiguration;
				BuildingSelectionUtility.Animate(configuration, foundBuilding.BuildingTransform, foundBuilding.BasementTransform);
			}
		}

		/// <summary>
		/// Wiggles the building's indicator with 5, unlike the -1 used in CheckIndicators; unknown
		/// ids are ignored.
		/// </summary>
		public void WiggleBuilding(BuildingData buildingData)
		{
			if(TryGetIsoBuilding(buildingData.BuildingId, out IsoBuildingComponent building))
			{
				IndicatorService.WiggleIndicator(building, 5);
			}
		}
	}
}
