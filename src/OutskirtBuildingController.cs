/*
 * Base behaviour for an outskirt building on the farm. It shows the sprite for the building's
 * current level, reacts to taps and indicator taps, and plays a celebration after an upgrade.
 * OnEnable subscribes to outskirt, farm-switch and feature-restriction events, and OnDisable
 * removes them. Start builds the input handler and loads the first sprite. Outskirt added, updated
 * and farm-switch events all go to LoadBuilding, which maps the level to a visual stage through
 * balancing data and loads the sprite asynchronously; OnBuildingWasLoaded then swaps it in.
 * Subclasses supply CheckIndicator, which runs after sprite, restriction or farm changes, and
 * TapBehaviour, which runs after an unrestricted tap.
 */
using Core;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;

namespace PELSALIA.AoK
{
	/// <summary>
	/// Pointer down and up events are forwarded to an IsoInputHandler, which calls OnBuildingTapped
	/// when it recognises a tap.
	/// </summary>
	public abstract class OutskirtBuildingController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IIndicatorObject, ISortingGroupProvider
	{
		[SerializeField]
		protected SpriteRenderer buildingRenderer;

		[SerializeField]
		protected SortingGroup buildingSortingGroup;

		[SerializeField]
		protected Transform buildingTransform;

		[SerializeField]
		protected SortingGroup basementSortingGroup;

		[SerializeField]
		protected OutskirtsType buildingType;

		[SerializeField]
		protected RestrictedFeature restrictedFeature;

		[SerializeField]
		protected string baseAssetName;

		[SerializeField, Tooltip ("Position of building + offset = camera center of focus")]
		protected Vector2 cameraFocusOffset;

		[SerializeField, Tooltip ("Position of building + offset = spawn point for particle animation")]
		protected Vector2 particleSpawnOffset;

		[SerializeField, Tooltip ("Position of building + offset = spawn point for indicator")]
		protected Vector2 indicatorOffset;

		[SerializeField, LocalizedString]
		protected string levelUpTextId;

		[SerializeField]
		protected GameObject buildingHolder;

		[SerializeField]
		protected SpriteRenderer basementSpriteRenderer;

		[SerializeField]
		protected bool isAnimated;

		/// <summary>
		/// When a subclass sets this object, the level-up particle and tooltip appear at its
		/// position instead of this behaviour's position.
		/// </summary>
		protected GameObject spawnedOutSkirtBuilding;

		/// <summary>
		/// Holds the name of the sprite that LoadBuilding requested most recently. It is used to
		/// skip repeat loads and to drop load results that arrive after a newer request.
		/// </summary>
		string currentShownAsset;

		/// <summary>
		/// Cached restriction state. It is refreshed through OnFeatureRestrictionChanged, which is
		/// only subscribed when the feature was restricted at enable time.
		/// </summary>
		protected bool restricted;
		/// <summary>
		/// Built once in Start from the feature's restriction level and shown as a tooltip when a
		/// restricted building is tapped.
		/// </summary>
		protected string unlockString;

		void Awake ()
		{
			// The basement stays hidden until the first building sprite has loaded;
			// OnBuildingWasLoaded then enables it.
			if (basementSpriteRenderer != null)
			{
				basementSpriteRenderer.enabled = false;
			}
		}

		protected virtual void OnEnable ()
		{
			restricted = FeatureRestrictionService.IsFeatureRestricted (restrictedFeature);
			// The restriction event is only watched when the feature starts out restricted, since
			// only then can it later become unrestricted. OnDisable removes the handler in either
			// case.
			if (restricted)
			{
				FeatureRestrictionService.FeatureRestrictionChanged += OnFeatureRestrictionChanged;
			}

			OutskirtsService.OutskirtAdded += OnOutskirtAdded;
			OutskirtsService.OutskirtUpdated += OnOutskirtUpdated;
			FarmService.CurrentFarmSwitched += OnFarmSwitched;
			
			// The indicator position is fixed here from the enable-time position plus the offset,
			// so it does not follow later moves.
			Vector3 indicatorPosition = transform.position;
			indicatorPosition.x += indicatorOffset.x;
			indicatorPosition.y += indicatorOffset.y;
			IndicatorPosition = indicatorPosition;

			SceneInfoService.RegisterToList (this);
			// The building uses sorting order 12 and the basement 11, so the basement is drawn
			// under the building.
			buildingSortingGroup.sortingOrder = 12;
			if (basementSortingGroup != null)
			{
				basementSortingGroup.sortingOrder = 11;
			}
		}

		protected abstract void CheckIndicator ();

		void OnOutskirtUpdated (OutskirtData data)
		{
			// Events for other building types, or for the other side (own farm versus visited
			// farm), are ignored.
			if (data.OutskirtsType != buildingType)
			{
				return;
			}

			if (FarmService.CurrentFarm.IsMyPlayer != data.IsMyPlayer)
			{
				return;
			}

			LoadBuilding (data.OutskirtsLevel);

			Vector3 focusArea = transform.position;
			focusArea.x += cameraFocusOffset.x;
			focusArea.y += cameraFocusOffset.y;

			// The camera focus and celebration only play while the player's own farm is shown; the
			// sprite is refreshed in both cases.
			if (FarmService.CurrentFarm.IsMyPlayer)
			{
				CameraService.MainCamera.Focused += OnFocusCompleted;
				CameraService.MainCamera.Focus (focusArea);
			}

			CheckIndicator ();
		}

		void OnFocusCompleted ()
		{
			// The handler unsubscribes itself, so each update triggers the celebration once, at
			// the end of its own camera focus.
			CameraService.MainCamera.Focused -= OnFocusCompleted;
			Vector3 spawnPosition = spawnedOutSkirtBuilding != null ? spawnedOutSkirtBuilding.transform.position : transform.position;
			spawnPosition.x += particleSpawnOffset.x;
			spawnPosition.y += particleSpawnOffset.y;
			ParticleService.ShowParticle (GetInstanceID (), ParticleType.BuildingCelebration, spawnPosition);

			TooltipService.DropTooltip (Core.Localization.Localize.Text (levelUpTextId), spawnPosition, FarmSpaceType.Worldspace);
		}

		void OnOutskirtAdded (OutskirtData data)
		{
			if (data.OutskirtsType != buildingType)
			{
				return;
			}

			if (FarmService.CurrentFarm.IsMyPlayer != data.IsMyPlayer)
			{
				return;
			}

			LoadBuilding (data.OutskirtsLevel);
		}

		protected virtual void OnFeatureRestrictionChanged (RestrictedFeature feature, bool isRestricted)
		{
			// Other features and repeated notifications that don't change the state are ignored,
			// so CheckIndicator only runs on a real change.
			if (feature != restrictedFeature || restricted == isRestricted)
			{
				return;
			}
			restricted = isRestricted;
			CheckIndicator ();
		}

		protected virtual void OnDisable ()
		{
			FeatureRestrictionService.FeatureRestrictionChanged -= OnFeatureRestrictionChanged;
			OutskirtsService.OutskirtAdded -= OnOutskirtAdded;
			OutskirtsService.OutskirtUpdated -= OnOutskirtUpdated;
			FarmService.CurrentFarmSwitched -= OnFarmSwitched;

			SceneInfoService.RemoveFromList (this);
		}

		IsoInputHandler inputHandler;

		protected virtual void Start ()
		{
			// The handler does its timing through this behaviour's coroutines and calls
			// OnBuildingTapped when it recognises a tap.
			inputHandler = new IsoInputHandler (StartCoroutine, StopCoroutine)
			{
				TapAction = OnBuildingTapped
			};
			unlockString = Core.Localization.Localize.Text ("floatingText_levelCap", FeatureRestrictionService.GetRestrictionLevel (restrictedFeature));
			// A building of type None has no balancing entry, so no sprite is loaded for it.
			if (buildingType != OutskirtsType.None)
			{
				LoadBuilding (OutskirtsModel.GetLevel (FarmService.CurrentFarm.IsMyPlayer, buildingType));
			}
		}

		/// <summary>
		/// Resolves a building level to its sprite. The level is clamped to the range 1 to the
		/// stage count, the stage's visualLevel is appended to baseAssetName, and the sprite is
		/// requested from asset bundles unless it is already shown. For example, with 4 stages a
		/// level of 6 is clamped to 4 and reads stage index 3; if that stage's visualLevel is 2 and
		/// the base name is "Mill", the sprite "Mill2" is requested.
		/// </summary>
		protected virtual void LoadBuilding (int level)
		{
			// Without a base name there is no asset name to build, so nothing is loaded.
			if (string.IsNullOrEmpty (baseAssetName))
			{
				return;
			}

			outsideBuildingType balancingData = BalancingDataService.GetBalancingData<outsideBuildingType> ((int)buildingType);
			if (balancingData == null)
			{
				return;
			}

			if (level < 1)
			{
				GGLog.LogWarning ("OutskirtBuildingLevel is below 1 on : " + gameObject.name + ", level: " + level, LogMessageType.Assets);
				level = 1;
			}

			if (level > balancingData.outsideBuildingStage.Length)
			{
				GGLog.LogWarning ("OutskirtBuildingLevel is to higher then defined on : " + gameObject.name + ", level: " + level, LogMessageType.Assets);
				level = balancingData.outsideBuildingStage.Length;
			}

			int visualLevel = balancingData.outsideBuildingStage[level - 1].visualLevel;
			
			string newAsset = baseAssetName + visualLevel;
			// Several levels can share one visualLevel, so a level change may need no new sprite.
			if (newAsset == currentShownAsset)
			{
				return;
			}

			// The name is recorded before the load starts, so OnBuildingWasLoaded can discard
			// older requests that complete late.
			currentShownAsset = baseAssetName + visualLevel;
			AssetBundleService.Get<Sprite> (currentShownAsset)
			                  .Then (OnBuildingWasLoaded,
				               ex => GGLog.LogWarning ($"Can't load building asset '{currentShownAsset}'. Check your asset bundle assignments.\nException: {ex}", LogMessageType.Assets));
		}

		/// <summary>
		/// Own and visited farms keep separate levels, so the sprite is reloaded for the owner of
		/// the newly shown farm.
		/// </summary>
		void OnFarmSwitched (FarmData farmData)
		{
			if (buildingType != OutskirtsType.None)
			{
				LoadBuilding (OutskirtsModel.GetLevel (farmData.IsMyPlayer, buildingType));
			}

			CheckIndicator ();
		}

		public virtual void OnPointerDown (PointerEventData eventData)
		{
			inputHandler.HandlePointerDown (eventData, CameraService.MainCamera.CameraPosition);
		}

		public virtual void OnPointerUp (PointerEventData eventData)
		{
			inputHandler.HandlePointerUp ();
		}

		protected abstract void TapBehaviour ();

		void OnBuildingTapped ()
		{
			// Taps are dropped while farm state has outskirt clicks turned off; no sound plays in
			// that case.
			if (!FarmStateService.IsOutskirtClicksActivated ())
			{
				return;
			}

			AudioService.PlayInteractionSound (InteractionSoundType.TapInteractableItem);
			if (restricted)
			{
				// A restricted building only shows the unlock message and TapBehaviour is skipped.
				// The message is placed at the centre of the sprite's bounds when a renderer
				// exists, otherwise at the transform position.
				TooltipService.DropTooltip (unlockString, buildingRenderer != null ? buildingRenderer.bounds.center : transform.position, FarmSpaceType.Worldspace);
				return;
			}

			TapBehaviour ();
		}

		void OnBuildingWasLoaded (Sprite asset)
		{
			// A result whose name differs from the latest request is stale and is discarded.
			if (currentShownAsset != asset.name)
			{
				return;
			}

			Sprite oldAsset = buildingRenderer.sprite;
			string oldAssetName = oldAsset != null ? oldAsset.name : null;

			buildingRenderer.sprite = asset;
			if (basementSpriteRenderer != null)
			{
				basementSpriteRenderer.enabled = true;
			}

			string newAssetName = asset != null ? asset.name : null;
			// The previous sprite's bundle and asset are released only when a sprite with a
			// different name replaces it.
			if (oldAsset != null && oldAssetName != newAssetName)
			{
				AssetBundleService.UnloadBundleOfAsset (oldAssetName);
				Resources.UnloadAsset (oldAsset);
			}

			CheckIndicator ();
		}

		public virtual Vector3 IndicatorPosition { get; protected set; }

		/// <summary>
		/// Indicator taps go through the same gated path as direct taps, including the restriction
		/// check.
		/// </summary>
		public void OnIndicatorTapped ()
		{
			OnBuildingTapped ();
		}

		public OutskirtsType OutskirtsType => buildingType;

		/// <summary>
		/// Returns the same building-plus-offset point that the camera focuses on after an update.
		/// </summary>
		public Vector3 GetFocusPosition ()
		{
			Vector3 position = transform.position;
			position.x += cameraFocusOffset.x;
			position.y += cameraFocusOffset.y;
			return position;
		}

		public SortingGroup GetRelevantSortingGroup ()
		{
			return buildingSortingGroup;
		}

		public GameObject BuildingHolder => buildingHolder;
		public bool IsAnimated => isAnimated;

		public bool IsNameActivated => true;

		public virtual IContextMenuNamedObjectSublineMode SublineMode => IContextMenuNamedObjectSublineMode.Level;

		public string NameTextId
		{
			get
			{
				// Looks up balancing data by building type and returns its localisation key.
				outsideBuildingType balancingData = BalancingDataService.GetBalancingData<outsideBuildingType> ((int)OutskirtsType);
				return balancingData.locaKey;
			}
		}

		/// <summary>
		/// Shows the localized level for whichever side is currently viewed, own farm or visited
		/// farm.
		/// </summary>
		public virtual string SublineValue => Core.Localization.Localize.Number (OutskirtsModel.GetLevel (FarmService.CurrentFarm.IsMyPlayer, OutskirtsType));

		public void Select ()
		{
			// Select applies the selection configuration to both renderers and also animates the
			// building transform. DeSelect only reverts the renderers and starts no animation.
			BuildingAnimationConfiguration config = Configurations.FarmAssetConfiguration.BuildingSelectionConfiguration;
			BuildingSelectionUtility.Select (config, buildingRenderer, basementSpriteRenderer);
			BuildingSelectionUtility.Animate (config, buildingTransform);
		}

		public void DeSelect ()
		{
			BuildingAnimationConfiguration config = Configurations.FarmAssetConfiguration.BuildingSelectionConfiguration;
			BuildingSelectionUtility.DeSelect (config, buildingRenderer, basementSpriteRenderer);
		}
	}
}
