/*
 * Runs the purchase dialog content for one tab. It lists the tab's packages in a scroller and
 * shows the selected package in a side panel. PropertiesUpdated reads the UI balancing entry,
 * picks the category whose id equals Tab, and builds one FarmPackagesCellVO per package. It hands
 * them to the scroller and selects the first, and that selection reaches the side panel through
 * the callback given in Load. Buying follows BuyClicked, then a resource check, then the server
 * action, then a sound. Show and Hide must be paired: they add and remove the service
 * subscriptions and the side panel's UI listeners that refresh or rebuild the list.
 */
using System;
using System.Collections.Generic;
using Core.Localization;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
	/// <summary>
	/// Properties to initialize the purchasing dialog
	/// </summary>
	public class FarmPackagesContentProperties : IUIProperties
	{
#pragma warning disable 1591
		/// <summary>
		/// The enum value is cast to int and used as the balancing id, packagesType picks the
		/// purchase sound, and Tab is matched against category ids.
		/// </summary>
		public UiDefinitionsType uiDefinitions;
		public FarmPackagesTabType packagesType;
		public int Tab;
#pragma warning restore 1591
	}

	/// <summary>
	/// Logic to display the purchasing dialog
	/// </summary>
	public class FarmPackagesContent : ADialogContent<FarmPackagesContentProperties>
	{
		// Serialized Fields
		[UnityEngine.SerializeField] private FarmPackagesScrollerController farmPackagesScrollerController;
		[UnityEngine.SerializeField] private FarmPackagesSideWidget packagesSideWidget;

		/// <summary>
		/// Formatted with the required coop level to produce the lock text of a package the
		/// player's coop cannot buy yet.
		/// </summary>
		[UnityEngine.SerializeField]
		[LocalizedString]
		private string coopLevelRequiredTextId;

		// Private Fields
		private uiElementType balancingData;
		/// <summary>
		/// Holds the package items of the matching category; if no category id equals Tab, the
		/// value from the previous call is kept.
		/// </summary>
		private packageItemType[] packageTypeData;
		/// <summary>
		/// Reused across rebuilds and cleared each time; OnPackageWasPurchased edits its entries in
		/// place.
		/// </summary>
		private readonly List<FarmPackagesCellVO> scrollData = new List<FarmPackagesCellVO>();

		public override void Load()
		{
			packagesSideWidget.BuyClicked += OnBuyClicked;
			packagesSideWidget.ShowMoreClicked += OnShowMoreClicked;

			// The scroller calls OnItemClicked whenever its selection changes, which keeps the
			// side panel in step with the list.
			farmPackagesScrollerController.Init(OnItemClicked);
		}

		public override void Unload()
		{
			packagesSideWidget.BuyClicked -= OnBuyClicked;
			packagesSideWidget.ShowMoreClicked -= OnShowMoreClicked;
		}

		public override void Hide()
		{
			PlayerInventoryService.ResourceValueChanged -= OnResourceValueChanged;
			PackageService.PackageWasPurchased -= OnPackageWasPurchased;
			CoopService.MyCoopUpdated -= OnCoopUpdate;

			// Removes the slider and button listeners that packagesSideWidget.Init added in Show.
			packagesSideWidget.Dispose();
		}

		public override void Show()
		{
			PlayerInventoryService.ResourceValueChanged += OnResourceValueChanged;
			PackageService.PackageWasPurchased += OnPackageWasPurchased;
			CoopService.MyCoopUpdated += OnCoopUpdate;
			packagesSideWidget.Init();
		}

		/// <summary>
		/// Rebuilds the whole side panel for the newly selected package.
		/// </summary>
		private void OnItemClicked(FarmPackagesCellVO packageVO)
		{
			packagesSideWidget.Setup(packageVO);
		}

		private void OnShowMoreClicked()
		{
			var package = packagesSideWidget.CurrentPackage;
			// Random pool rewards take priority; otherwise only the first building reward opens
			// the building info dialog, and a package with neither opens nothing.
			if (package.randomPoolReward != null && package.randomPoolReward.Length > 0)
			{
				OpenRandomRewardsInfoDialog(package);
			}
			else if (package.buildingReward != null && package.buildingReward.Length > 0)
			{
				UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.BuildingInfoDialogIdentifier, new BuildingInfoProperties
				{
					BuildingId = package.buildingReward[0].buildingId
				}));
			}
		}

		/// <summary>
		/// Only the first random pool is read, and only its first content entry decides the dialog:
		/// picture rewards open the chest overview, and anything else opens a plain list of
		/// resources. An empty pool opens nothing.
		/// </summary>
		private void OpenRandomRewardsInfoDialog(packageType package)
		{
			var randomPoolTypeData = BalancingDataService.GetBalancingData<randomPoolType>(package.randomPoolReward[0].randomPoolId);
			if (randomPoolTypeData.poolContent != null && randomPoolTypeData.poolContent.Length > 0)
			{
				if (randomPoolTypeData.poolContent[0].pictureReward != null && randomPoolTypeData.poolContent[0].pictureReward.Length > 0)
				{
					UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.MysteryChestOverviewDialogIdentifier, new MysteryChestOverviewProperties
					{
						Package = this.packagesSideWidget.CurrentPackage
					}));
				}
				else
				{
					randomPoolTypeData.GetContentResourceLists(out var itemIconNames, out var itemLabels, out var amountLabels);
					UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ScrollListDialogIdentifier, new ScrollListDialogProperties
					{
						ItemIconNames = itemIconNames,
						ItemLabelTexts = itemLabels,
						ItemAmountTexts = amountLabels,
						LocalizedTitle = Localize.Text("possibleRewards")
					}));
				}
			}
		}

		private void OnBuyClicked(int amount)
		{
			var package = this.packagesSideWidget.CurrentPackage;
			// Only the first cost entry is checked, multiplied by the slider count; for example, a
			// cost of 250 bought 3 times checks for 750.
			var costs = new costType
			{
				resourceIdSpecified = true,
				amountSpecified = true,
				resourceId = package.cost[0].resourceId,
				amount = package.cost[0].amount * amount,
			};
			ResourceCheckerService.CheckResourceRequirements(new ResourceRequirementsParameters(costs, PlayerInventoryService.InventoryProvider).WithSuccessCallback(OnCheckSuccess));
		}

		private void OnCheckSuccess()
		{
			// The package id and amount are read from the side panel at the moment the check
			// succeeds.
			BuyPackageServerAction.Send(packagesSideWidget.CurrentPackage.Id, this.packagesSideWidget.CurrentAmount, OnBuySuccess);
		}

		private void OnBuySuccess()
		{
			// Only the purchase sound depends on the tab type, and any value not listed here plays
			// nothing.
			switch (oldProperties.packagesType)
			{
				case FarmPackagesTabType.FarmDolars:
					AudioService.PlayInteractionSound(InteractionSoundType.SpendGold);
					break;
				case FarmPackagesTabType.LoyaltyPoints:
					AudioService.PlayInteractionSound(InteractionSoundType.SellingItems);
					break;
				case FarmPackagesTabType.TournamentCoins:
					AudioService.PlayInteractionSound(InteractionSoundType.SellingItems);
					break;
				case FarmPackagesTabType.MysteryChests:
					AudioService.PlayInteractionSound(InteractionSoundType.SellingItems);
					break;
			}
		}

		protected override void PropertiesUpdated(FarmPackagesContentProperties newProperties)
		{
			balancingData = BalancingDataService.GetBalancingData<uiElementType>((int)newProperties.uiDefinitions);
			var coopData = CoopService.MyCoop;
			// Without a coop the level counts as 0, so every package with a specified required
			// level above 0 gets lock text.
			var coopLevel = coopData?.Level ?? 0;

			// If several categories share the id, the last one wins because the loop does not stop
			// at a match.
			for (var i = 0; i < balancingData.category.Length; ++i)
			{
				var categoryData = balancingData.category[i];
				if (categoryData.id == newProperties.Tab)
				{
					packageTypeData = categoryData.packageItem;
				}
			}

			scrollData.Clear();
			for (var i = 0; i < packageTypeData.Length; ++i)
			{
				var package = BalancingDataService.GetBalancingData<packageType>(packageTypeData[i].packageId);
				var resourceReward = package.resourceReward;
				var buildingReward = package.buildingReward;
				// Only the first resource and the first building reward are copied; missing ones
				// become 0, which later checks read as no reward through their > 0 tests.
				var cellVO = new FarmPackagesCellVO
				{
					PackageId = package.Id,
					IsInstantGranted = package.instantGrantSpecified && package.instantGrant,
					ResourceRewardAmount = resourceReward != null && resourceReward.Length > 0 ? resourceReward[0].amount : 0,
					ResourceRewardId = resourceReward != null && resourceReward.Length > 0 ? resourceReward[0].resourceId : 0,
					BuildingRewardAmount = buildingReward != null && buildingReward.Length > 0 ? buildingReward[0].amount : 0,
					BuildingRewardId = buildingReward != null && buildingReward.Length > 0 ? buildingReward[0].buildingId : 0,
					PurchaseLimit = package.maxPurchases,
					PurchasedAmount = PackageService.GetPurchasedAmount(package.Id),
					RandomPoolReward = package.randomPoolReward,
					PackageTypeIcon = package.packageTypeIcon,
					IsBackgroundColorDefined = !string.IsNullOrEmpty(package.backgroundColor),
					BackgroundColorName = package.backgroundColor,
					BadgeName = package.badgeName
				};

				// For example, requCoopLevel 5 with coop level 3 sets lockText from
				// coopLevelRequiredTextId formatted with 5.
				if (package.requCoopLevelSpecified && package.requCoopLevel > coopLevel)
				{
					cellVO.lockText = Localize.Text(coopLevelRequiredTextId, package.requCoopLevel);
				}

				// The icon falls back in order: the explicit package icon, then the rewarded
				// resource's sprite, then the building preview, then an empty name.
				if (!string.IsNullOrEmpty(package.packageIcon))
				{
					cellVO.IconResource = package.packageIcon;
				}
				else if (cellVO.ResourceRewardId > 0)
				{
					cellVO.IconResource = ((ResourcesType)cellVO.ResourceRewardId).GetSpriteName();
				}
				else if (cellVO.BuildingRewardId > 0)
				{
					var buildingData = BalancingDataService.GetBalancingData<buildingType>(cellVO.BuildingRewardId);
					cellVO.IconResource = Configurations.FarmAssetConfiguration.GetBuildingPreviewSprite(buildingData.id, 1);
				}
				else
				{
					cellVO.IconResource = String.Empty;
				}

				// Resource packages format their first reward amount into the title; for example,
				// an amount of 1000 is passed through Localize.Number into locaKey.
				if (package.resourceReward != null && package.resourceReward.Length > 0)
				{
					cellVO.TitleText = Localize.Text(package.locaKey, Localize.Number(package.resourceReward[0].amount));
				}
				else
				{
					cellVO.TitleText = Localize.Text(package.locaKey);
				}

				scrollData.Add(cellVO);
			}

			// Clearing the old selection first lets SelectItem(0) select the first package and
			// trigger the side panel setup; an empty list selects nothing.
			farmPackagesScrollerController.Reset();
			farmPackagesScrollerController.SetData(scrollData, -1);
			farmPackagesScrollerController.SelectItem(0);
		}

		/// <summary>
		/// The panel is rebuilt only when a changed resource is the selected cell's reward
		/// resource, once for each matching change entry.
		/// </summary>
		private void OnResourceValueChanged(ResourceChangeVO[] changedResources)
		{
			for (var i = 0; i < changedResources.Length; i++)
			{
				var changedResource = changedResources[i];
				if (farmPackagesScrollerController.SelectedCellData.ResourceRewardId == (int)changedResource.ResourceType)
				{
					packagesSideWidget.Setup(farmPackagesScrollerController.SelectedCellData);
				}
			}
		}

		private void OnPackageWasPurchased(int packageId)
		{
			for (var i = 0; i < scrollData.Count; i++)
			{
				var cell = scrollData[i];
				// Only the first cell with this id is updated, then the loop stops.
				if (cell.PackageId != packageId) continue;

				cell.PurchasedAmount = PackageService.GetPurchasedAmount(packageId);
				farmPackagesScrollerController.UpdateEntry(cell);
				// The side panel is refreshed only when the purchased package is selected, so its
				// limit and slider reflect the new count.
				if (farmPackagesScrollerController.SelectedCellData.PackageId == packageId)
				{
					packagesSideWidget.Setup(farmPackagesScrollerController.SelectedCellData);
				}

				break;
			}
		}

		/// <summary>
		/// A coop change rebuilds the whole list so lock texts follow the new coop level, and the
		/// selection returns to the first package.
		/// </summary>
		private void OnCoopUpdate(CoopData coopData)
		{
			PropertiesUpdated(oldProperties);
		}
	}
}
