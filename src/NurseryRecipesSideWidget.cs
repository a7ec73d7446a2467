/*
 * Side panel of the nursery dialog for the selected recipe. SetupRecipeInfo fills the product
 * info, the requirement cells and the attribute cells, and remembers the recipe id and costs. The
 * produce button first checks those costs against the inventory and, on success, passes the stored
 * id to the callback given to Init. Dispose removes the button listener that Init added.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using Core.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
	[Serializable]
	public class NurseryRecipesSideWidget
	{
		[SerializeField]
		private GameObject recipeInfoHolder;

		[SerializeField]
		private GameObject emptyInfoHolder;

		[Header("Description")]
		[SerializeField]
		private AttributeWidget selectedResourceAttribute;

		[SerializeField]
		private Image selectedResourceDisplayBackground;

		[SerializeField]
		private Image selectedResourcePremiumShine;

		[SerializeField]
		private AttributeWidget[] requirementAttributes;

		[SerializeField]
		private GameObject[] requirementsCellCheckmarkGameObjects;

		[Header("Attributes Area")]
		[SerializeField]
		private AttributeWidget[] attributesObjects;

		[SerializeField]
		private Button produceButton;

		/// <summary>
		/// Set by SetupRecipeInfo and read by the produce check, so a recipe must be set up before
		/// the button is used.
		/// </summary>
		private costType[] currentCosts;
		public Action<int> ProduceRecipe;
		private int currentRecipeId;

		public void Init(Action<int> produceCallback)
		{
			ProduceRecipe = produceCallback;
			produceButton.onClick.AddListener(OnProduce);
		}

		public void Dispose()
		{
			produceButton.onClick.RemoveListener(OnProduce);
		}

		private void OnProduce()
		{
			// Production goes ahead only through the success callback; a failed check never
			// reaches ProduceRecipe.
			ResourceCheckerService.CheckResourceRequirements(new
				ResourceRequirementsParameters(currentCosts, PlayerInventoryService.InventoryProvider)
				.WithSuccessCallback(OnProduceRecipe));
		}

		private void OnProduceRecipe()
		{
			ProduceRecipe.Dispatch(currentRecipeId);
		}

		public void SetupRecipeInfo(recipeType recipe)
		{
			resourceType productData =
				BalancingDataService.GetBalancingData<resourceType>(recipe.product[0].resourceId);

			SetupRequirements(recipe.cost);
			SetupAttributes(productData.shownStat, (ResourcesType) productData.id);
			SetupInfo(productData);

			currentRecipeId = recipe.id;
			currentCosts = recipe.cost;
		}

		private void SetupInfo(resourceType productData)
		{
			selectedResourceAttribute.Setup(FarmAssetConfiguration.GetResourceNameFromId(productData.id),
				Localize.Text(productData.locaKey));
			SpriteService.ApplySprite(
				FarmAssetConfiguration.GetResourceInnerContainerSprite(productData.premiumType),
				ref selectedResourceDisplayBackground, true);

			selectedResourcePremiumShine.enabled = !string.IsNullOrEmpty(productData.premiumType);
		}

		private void SetupRequirements(IReadOnlyList<costType> costs)
		{
			var totalCellsCount = requirementAttributes.Length;
			// This is the index of the last active cell, not a count. Two costs give 1, so cells 0
			// and 1 show and the rest hide. Costs beyond the number of cells are not shown.
			var activeCellCount = costs.Count - 1;

			for (var i = 0; i < totalCellsCount; i++)
			{
				if (i > activeCellCount)
				{
					requirementAttributes[i].SetActive(false);
					continue;
				}

				costType cost = costs[i];
				AttributeWidget requirementWidget = requirementAttributes[i];
				requirementWidget.SetActive(true);

				long inventoryValue = PlayerInventoryService.GetValue((ResourcesType)cost.resourceId);

				string valueText;
				// Resources 1 and 2 show only the required amount; others show the held and
				// required values through value_proportional_value.
				if (cost.resourceId == 2 ||
					cost.resourceId == 1)
				{
					valueText = Localize.Number(cost.amount);
				}
				else
				{
					valueText = Localize.Text("value_proportional_value",
						Localize.Number(inventoryValue),
						Localize.Number(cost.amount));
				}

				requirementWidget.Setup(
					FarmAssetConfiguration.GetResourceNameFromId(cost.resourceId), valueText);

				resourceType resourceType = BalancingDataService.GetBalancingData<resourceType>(cost.resourceId);
				requirementWidget.SetTooltipText(Localize.Text(resourceType.descLocakey));

				// The text material and the checkmark both mark whether the inventory covers the
				// cost.
				requirementWidget.SetTextMaterial(inventoryValue >= cost.amount
					? Configurations.FarmAssetConfiguration.PositiveArialMaterial
					: Configurations.FarmAssetConfiguration.NegativeArialMaterial);

				requirementsCellCheckmarkGameObjects[i].SetActive(inventoryValue >= cost.amount);
			}
		}

		private void SetupAttributes(IReadOnlyList<shownStatType> shownStats, ResourcesType resourcesType)
		{
			var totalCellsCount = attributesObjects.Length;

			var activeCells = shownStats.Count;

			// A capacity of long.MaxValue shows only the held amount; otherwise the text is
			// held/capacity.
			long storageCapacity = PlayerInventoryService.GetStorageCapacity(resourcesType);
			string valueText = storageCapacity == long.MaxValue
				? Localize.Number(PlayerInventoryService.GetValue(resourcesType))
				: Localize.Number(PlayerInventoryService.GetValue(resourcesType)) + "/" +
				  Localize.Number(storageCapacity);
			// Cell 0 always shows storage, so the stats start at cell 1.
			attributesObjects[0].Setup("StorageIcn", valueText);

			for (var i = 1; i < totalCellsCount; i++)
			{
				if (i > activeCells)
				{
					attributesObjects[i].SetActive(false);
					continue;
				}

				// Cell i shows stat i-1: with two stats and four cells, cells 1 and 2 show and
				// cell 3 hides.
				shownStatType stat = shownStats[i - 1];
				attributesObjects[i].SetActive(true);
				attributesObjects[i].Setup(
					stat.icon, ValueTypeTypes.GetLocalizedText(stat.valueType, stat.bonusValue, true));
			}
		}

		public void SetProduceButtonInteractable(bool interactable)
		{
			produceButton.interactable = interactable;
		}

		public void ShowEmptyDeco(bool shouldShow)
		{
			// The recipe holder and the empty holder are always shown opposite each other.
			recipeInfoHolder.SetActive(!shouldShow);
			emptyInfoHolder.SetActive(shouldShow);
		}
	}
}
