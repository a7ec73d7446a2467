/*
 * Fills an upgrade dialog for one outskirt building from balancing data. Below the top level it
 * shows current and next stage images and numbers, buffed costs checked against the inventory,
 * shown stats and a discount badge; at the top level it shows a single max-level view. Show and
 * Hide pair the button listeners with the discount-event subscription, and a discount change runs
 * PropertiesUpdated again with the stored properties. The upgrade button checks currentCosts
 * against the inventory, and only on success does it close the dialog, send the upgrade and close
 * the context menu.
 */
using System;
using System.Collections.Generic;
using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace PELSALIA.AoK
{
	public class UpgradeOutskirtBuildingDialogContent : ADialogContent<UpgradeOutskirtBuildingDialogProperties>
	{
		[Header("Upgrade Info")] [SerializeField]
		private GameObject upgradeInfoHolder;

		[SerializeField] private Image  currentLevelImage;
		[SerializeField] private TMP_Text currentLevelText;

		[SerializeField] private Image  nextLevelImage;
		[SerializeField] private TMP_Text nextLevelText;

		[SerializeField] private TMP_Text upgradeTimeText;

		[Header("Requirements Area")] [SerializeField]
		private UpgradeOutskirtRequirementWidget[] requirements;

		[Header("Attributes Area")] [SerializeField]
		private AttributeWidget[] attributesObjects;

		[Header("Maximum Level Reached")] [SerializeField]
		private GameObject maxLevelReachedHolder;

		[SerializeField] private Image  buildingImage;
		[SerializeField] private TMP_Text levelText;

		[SerializeField] private Button   upgradeButton;
		[SerializeField] private TMP_Text upgradeText;

		/// <summary>
		/// Buffed costs of the next stage; reset to null on each refresh and left null at the top
		/// level.
		/// </summary>
		private costType[] currentCosts;
		[SerializeField] private Button infoButton;
		[SerializeField] private BadgeDiscountWidget discountWidget;

		public override void Load()
		{
		}

		public override void Show()
		{
			upgradeButton.onClick.AddListener(OnUpgrade);
			infoButton.onClick.AddListener(OnInfoButtonPressed);
			// Hide removes these same handlers, so Show and Hide must stay paired or the handlers
			// run more than once.
			OutskirtDiscountService.DiscountEventsUpdated += OnDiscountEventUpdated;
		}

		public override void Hide()
		{
			upgradeButton.onClick.RemoveListener(OnUpgrade);
			infoButton.onClick.RemoveListener(OnInfoButtonPressed);
			OutskirtDiscountService.DiscountEventsUpdated -= OnDiscountEventUpdated;
		}

		public override void Unload()
		{
		}

		protected override void PropertiesUpdated(UpgradeOutskirtBuildingDialogProperties newProperties)
		{

			var outskirtLevel = OutskirtsModel.GetLevel(FarmService.CurrentFarm.IsMyPlayer,
				newProperties.OutskirtType);


			outsideBuildingType buildingType =
				BalancingDataService.GetBalancingData<outsideBuildingType>((int)newProperties.OutskirtType);

			// The last entry in the stage array is taken as the highest level.
			bool isMaximumLevelReached =
				outskirtLevel == buildingType.outsideBuildingStage[buildingType.outsideBuildingStage.Length - 1].level;

			upgradeInfoHolder.SetActive(!isMaximumLevelReached);
			maxLevelReachedHolder.SetActive(isMaximumLevelReached);

			// The info button is shown only when a callback exists, so OnInfoButtonPressed can
			// only be reached then.
			infoButton.gameObject.SetActive(newProperties.InfoButtonPressed != null);

			string buildingAssetName = buildingType.name;

			currentCosts = null;

			if (!isMaximumLevelReached)
			{
				outsideBuildingStageType nextStageType = null;

				// Looks for the stage whose level is one above the current one. If none matches,
				// the loop leaves the last stage in nextStageType, so it stays null only for an
				// empty array.
				for (int i = 0; i < buildingType.outsideBuildingStage.Length; i++)
				{
					nextStageType = buildingType.outsideBuildingStage[i];

					if (nextStageType.levelSpecified && nextStageType.level == outskirtLevel + 1)
					{
						break;
					}
				}

				if (nextStageType == null)
				{
					GGLog.LogWarning($"Can't load building {buildingType.name} for level {outskirtLevel + 1} !",
						LogMessageType.Balancing);
					SetupRequirements(Array.Empty<costType>(), Array.Empty<costType>());
					SetupAttributes(Array.Empty<outskirtsShownStatType>());
				}
				else
				{
					// Base costs are passed as the previous amounts, so a row shows its old amount
					// only where the buff changed it.
					currentCosts = BuffProvider.GetOutskirtCosts(buildingType.Id, nextStageType.cost);

					SetupRequirements(currentCosts, nextStageType.cost);
					SetupAttributes(nextStageType.shownStat);
				}

				upgradeTimeText.text = Localize.Duration(0);

				// Stage entries are indexed by level minus one: at level 3 the current image uses
				// entry 2 and the next image uses entry 3. The level must be at least 1.
				SpriteService.ApplySprite($"{buildingAssetName}_{buildingType.outsideBuildingStage[outskirtLevel - 1].visualLevel}", ref currentLevelImage);
				SpriteService.ApplySprite($"{buildingAssetName}_{buildingType.outsideBuildingStage[outskirtLevel].visualLevel}", ref nextLevelImage);

				// The shift is added after the sprite lookups, so it changes only the shown
				// numbers: level 2 with a shift of 1 shows stage 3 going to stage 4.
				outskirtLevel += newProperties.ShiftLevelDisplay;
				currentLevelText.SetText(Localize.Text("stageX", Localize.Number(outskirtLevel)));
				nextLevelText.SetText(Localize.Text("stageX", Localize.Number(outskirtLevel + 1)));

				upgradeText.text = Localize.Text(buildingType.locaKeyUpgradeDesc);

				SetBadge(buildingType.Id);
			}
			else
			{
				SpriteService.ApplySprite($"{buildingAssetName}_{buildingType.outsideBuildingStage[outskirtLevel - 1].visualLevel}", ref buildingImage);
				levelText.SetText(Localize.Text("stageX", Localize.Number(outskirtLevel)));
			}
		}

		private void SetupRequirements(IReadOnlyList<costType> newCosts, IReadOnlyList<costType> oldCosts)
		{
			// Widgets and costs are matched by index. Widgets past the cost count are hidden, and
			// costs past the widget count are not shown. oldCosts must have at least as many
			// entries as newCosts.
			int maximum                  = requirements.Length;
			int requirementsToDoCount    = newCosts.Count;
			int requirementsToDoIterator = requirementsToDoCount - 1;

			for (int iteration = 0; iteration < maximum; iteration++)
			{
				var currentRequirement = requirements[iteration];

				if (iteration > requirementsToDoIterator)
				{
					currentRequirement.IsActive = false;
					continue;
				}

				var newCost = newCosts[iteration];
				var oldCost = oldCosts[iteration];

				currentRequirement.IsActive = true;

				currentRequirement.SetRequirementImage(FarmAssetConfiguration.GetResourceNameFromId(newCost.resourceId));

				var currentResourceAmountInInventory = PlayerInventoryService.GetValue((ResourcesType)newCost.resourceId);

				// XP and Mana show only the required amount; other resources show the inventory
				// against the requirement. So 30 owned of 50 needed gets the negative material and
				// no checkmark.
				if (newCost.resourceId == (int)ResourcesType.XPs ||
				    newCost.resourceId ==  (int)ResourcesType.Mana)
				{
					currentRequirement.SetCurrentAmount(Localize.Number(newCost.amount));
				}
				else
				{
					currentRequirement.SetCurrentAmount(
						Localize.Text("value_proportional_value", Localize.Number(currentResourceAmountInInventory), Localize.Number(newCost.amount)));
				}

				currentRequirement.SetCurrentAmountMaterial((currentResourceAmountInInventory >= newCost.amount
					? Configurations.FarmAssetConfiguration.PositiveArialMaterial
					: Configurations.FarmAssetConfiguration.NegativeArialMaterial));

				currentRequirement.SetRequirementCompleted(currentResourceAmountInInventory >= newCost.amount);

				currentRequirement.SetPreviousAmount(Localize.Number(oldCost.amount));
				currentRequirement.ShowPreviousAmount(oldCost.amount != newCost.amount);
			}
		}

		private void SetupAttributes(IReadOnlyList<outskirtsShownStatType> shownStats)
		{
			// Uses the same index matching as SetupRequirements; widgets beyond the stat count are
			// hidden.
			int maximum                 = attributesObjects.Length;
			int attributesToShowCount    = shownStats.Count;
			int attributesToShowIterator = attributesToShowCount - 1;

			for (int iteration = 0; iteration < maximum; iteration++)
			{
				AttributeWidget currentAttributeObject = attributesObjects[iteration];

				if (iteration > attributesToShowIterator)
				{
					currentAttributeObject.SetActive(false);
					continue;
				}

				outskirtsShownStatType currentShownStat = shownStats[iteration];

				currentAttributeObject.SetActive(true);

				currentAttributeObject.Setup(currentShownStat.icon,
					ValueTypeTypes.GetLocalizedText(currentShownStat.valueType, currentShownStat.bonusValue));
			}
		}

		private void OnUpgrade()
		{
			// Passes the buffed currentCosts, so the check uses the reduced amounts.
			ResourceCheckerService.CheckResourceRequirements(
				new ResourceRequirementsParameters(currentCosts, PlayerInventoryService.InventoryProvider)
					.WithSuccessCallback(UpgradeBuilding));
		}

		private void OnInfoButtonPressed()
		{
			oldProperties.InfoButtonPressed.Dispatch();
		}

		private void UpgradeBuilding()
		{
			UIService.CloseDialog(oldProperties.CloseOnUpgradeScreenIdentifier);

			UpgradeOutskirtServerAction.Send(oldProperties.OutskirtType);

			ContextMenuService.CloseContextMenu();
		}

		private void SetBadge(int buildingId)
		{
			// The badge appears only when the active discount targets this building; a discount of
			// 0.25 is passed to the percentage text as 25.
			if (OutskirtDiscountService.TryGetActiveEvent(out var outskirtDiscountEventData) &&
			    outskirtDiscountEventData.TargetID == buildingId)
			{
				discountWidget.SetText(Localize.Text("value_percentage", outskirtDiscountEventData.Discount * 100d));
				// The time is set before SetActive(true) so that the widget registers its
				// per-second countdown.
				discountWidget.SetTime(outskirtDiscountEventData.RemainingRunningTime);
				discountWidget.SetActive(true);
			}
			else
			{
				// SetActive runs before the time is cleared, so it checks the time that was stored
				// before.
				discountWidget.SetActive(false);
				discountWidget.SetText(string.Empty);
				discountWidget.SetTime(null);
			}
		}

		private void OnDiscountEventUpdated()
		{
			PropertiesUpdated(oldProperties);
		}
	}
}
