/*
 * Drives a contract building on the outskirts. While it is enabled, it listens to market events
 * and shows a checkmark indicator whenever MarketService reports that a contract can be fulfilled.
 * A tap either opens the contracts dialog or, while contracts are restricted, drops the unlock
 * tooltip. The building's visual is loaded asynchronously from an asset bundle for each level and
 * replaces the previously spawned instance. Subclasses supply the send-start reaction and can
 * prefix the asset name.
 */
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using PELSALIA.AoK.Generated;

namespace PELSALIA.AoK
{
	public abstract class AContractBuildingController : OutskirtBuildingController
	{
		private string buildingAssetName;

		private float pauseTime;

		#region Unity Callbacks
		/// <summary>
		/// Handlers are attached before CheckContractsStatus is called, so a
		/// ContractsCanBeFulfilled event raised by that check is not missed.
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();
			MarketService.SendContractEvent += OnStartSend;
			MarketService.ContractsCanBeFulfilled += OnContractsCanBeFulfilled;
			MarketService.CheckContractsStatus();
		}

		/// <summary>
		/// Detaches the same two handlers that OnEnable attached, so a disabled controller reacts
		/// to no market events.
		/// </summary>
		protected override void OnDisable()
		{
			base.OnDisable();
			MarketService.SendContractEvent -= OnStartSend;
			MarketService.ContractsCanBeFulfilled -= OnContractsCanBeFulfilled;
		}

		protected override void Start()
		{
			base.Start();
			SetContractsFullfilled();
		}
		#endregion

		protected override void TapBehaviour()
		{
			AudioService.PlayInteractionSound(InteractionSoundType.TapInteractableItem);

			if (!FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.Contracts))
			{
				MarketService.OpenContractsDialog();
			}
			else
			{
				// The tooltip is anchored on the spawned building model when one exists, otherwise
				// on this controller's own position.
				TooltipService.DropTooltip(unlockString, spawnedOutSkirtBuilding != null ? spawnedOutSkirtBuilding.transform.position : transform.position, FarmSpaceType.Worldspace);
			}
		}

		protected override void LoadBuilding(int level)
		{
			string assetName = GetAssetNameByLevel(level);

			if (string.IsNullOrEmpty(assetName) && buildingAssetName == assetName)
			{
				return;
			}

			// The name is stored before the asynchronous load starts, so OnBuildingWasLoaded can
			// tell whether the arriving asset is still the one wanted.
			buildingAssetName = assetName;

			AssetBundleService.Get<GameObject>(assetName)
			.Then(OnBuildingWasLoaded, ex => GGLog.LogWarning(
				string.Format("Can't load building asset '{0}'. Check your asset bundle assignments.\nException: {1}", buildingAssetName, ex),
				LogMessageType.Assets));
		}

		protected virtual string GetAssetNameByLevel(int level)
		{
			// Levels are 1-based: level 1 reads stage index 0, and that stage's visualLevel number
			// becomes the asset name, e.g. visualLevel 3 gives "3".
			return BalancingDataService.GetBalancingData<outsideBuildingType>(2).outsideBuildingStage[level - 1].visualLevel.ToString();
		}

		private void OnBuildingWasLoaded([CanBeNull] GameObject asset)
		{
			// Ignores results that arrive after the controller is gone, failed loads, and stale
			// loads whose name no longer matches, e.g. a level-2 asset arriving after a level-3
			// load was requested.
			if (transform == null || asset == null || buildingAssetName != asset.name)
			{
				return;
			}

			if (spawnedOutSkirtBuilding != null)
			{
				Destroy(spawnedOutSkirtBuilding);
			}

			// The old instance is destroyed first so only one model exists; the new one goes under
			// buildingHolder when it is set, otherwise under this transform.
			spawnedOutSkirtBuilding = Instantiate(asset, buildingHolder != null ? buildingHolder.transform : transform);
		}

		#region Observers

		protected abstract void OnStartSend(FarmsType type);

		private void OnContractsCanBeFulfilled(bool value)
		{
			SetContractsFullfilled();
		}
		#endregion

		private void SetContractsFullfilled()
		{
			CheckIndicator();
		}

		/// <summary>
		/// The checkmark follows CanFulfilContract. It is re-evaluated on Start and on every
		/// ContractsCanBeFulfilled event, and that event's bool argument is not used.
		/// </summary>
		protected override void CheckIndicator()
		{
			if (MarketService.CanFulfilContract())
			{
				IndicatorService.ShowIndicatorWithIcon(this, Configurations.FarmAssetConfiguration.CheckmarkIndicatorAssetName);
			}
			else
			{
				IndicatorService.DeactivateIndicator(this);
			}
		}
	}
}
