/*
 * Fills the nursery recipe list for one category and drives the side panel that shows the selected
 * recipe and starts production. PropertiesUpdated picks the category and the building stage for
 * the nursery level, fills the scroller with unlocked and then locked recipes, and selects the
 * first one. The scroller's selection callback loads the recipe into the side widget, and the
 * widget's produce callback sends the production request. While the content is shown, inventory
 * changes refresh the panel.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Core.Localization;
using UnityEngine;

namespace PELSALIA.AoK
{
	public class NurseryDialogContent : ADialogContent<NurseryDialogProperties>
	{
		[SerializeField]
		private NurseryScrollController nurseryScrollController;

		[SerializeField]
		private NurseryRecipesSideWidget nurseryRecipesSideWidget;

		private uiElementType balancingData;
		private readonly List<NurseryScrollerItemVO> recipeData = new List<NurseryScrollerItemVO>();

		private int nurseryLevel;
		private recipeType currentRecipe;

		public override void Load()
		{
			nurseryScrollController.Init(OnRecipeSelected);
			nurseryRecipesSideWidget.Init(OnProduce);
			balancingData = BalancingDataService.GetBalancingData<uiElementType>(7);
		}

		public override void Show()
		{
			nurseryScrollController.Activate(true);
			if (currentRecipe != null)
			{
				nurseryRecipesSideWidget.SetupRecipeInfo(currentRecipe);
			}
			// This is unsubscribed in Hide, so the handler runs only while the content is visible.
			PlayerInventoryService.ResourceValueChanged += OnResourceValueChanged;
		}

		public override void Hide()
		{
			nurseryScrollController.Activate(false);
			PlayerInventoryService.ResourceValueChanged -= OnResourceValueChanged;
		}

		private void OnResourceValueChanged(ResourceChangeVO[] changedResources)
		{
			if (currentRecipe == null)
			{
				return;
			}

			// Refreshes once, as soon as any changed resource is one of the current recipe's
			// costs; other changes are ignored.
			foreach (ResourceChangeVO resource in changedResources)
			{
				for (var i = 0; i < currentRecipe.cost.Length; i++)
				{
					if (currentRecipe.cost[i].resourceId == (int) resource.ResourceType)
					{
						nurseryRecipesSideWidget.SetupRecipeInfo(currentRecipe);
						return;
					}
				}
			}
		}

		public override void Unload()
		{
			nurseryRecipesSideWidget.Dispose();
		}

		protected override void PropertiesUpdated(NurseryDialogProperties newProperties)
		{
			// Get Nursery level
			nurseryLevel = OutskirtsModel.GetLevel(FarmService.CurrentFarm.IsMyPlayer,
				OutskirtsType.Nursery);

			buildingStageType buildingStage = null;
			for (var i = 0; i < balancingData.category.Length; i++)
			{
				if (balancingData.category[i].id == newProperties.PreselectedCategory)
				{
					// Stages are indexed from level 1, so level 1 reads index 0.
					buildingStage = balancingData.category[i].buildingStage[nurseryLevel - 1];
				}
			}

			// A PreselectedCategory of -1, or an unknown id, falls back to the first category.
			if (buildingStage == null)
			{
				buildingStage = balancingData.category[0].buildingStage[nurseryLevel - 1];
			}

			recipeData.Clear();
			for (var i = 0; i < buildingStage.recipeItem.Length; i++)
			{
				recipeType recipeInfo =
					BalancingDataService.GetBalancingData<recipeType>(
						buildingStage.recipeItem[i].recipeId);
				recipeData.Add(generateItemVO(recipeInfo));
			}

			// Counted before the locked recipes are added, so a category with only locked recipes
			// still shows the empty deco and selects nothing.
			var isEmptyCategory = recipeData.Count == 0;
			//add empty deco to the right side
			nurseryRecipesSideWidget.ShowEmptyDeco(isEmptyCategory);

			//fill scroller with locked items
			for (var i = 0; i < buildingStage.lockedRecipeItem.Length; i++)
			{
				recipeType recipeInfo =
					BalancingDataService.GetBalancingData<recipeType>(
						buildingStage.lockedRecipeItem[i].recipeId);
				recipeData.Add(generateItemVO(recipeInfo));
			}

			nurseryScrollController.Reset();
			nurseryScrollController.SetData(recipeData);
			if (!isEmptyCategory)
			{
				// Selecting triggers OnRecipeSelected through the scroller callback, which fills
				// the side widget.
				nurseryScrollController.SelectItem(recipeData[0].RecipeId);
			}
		}

		private NurseryScrollerItemVO generateItemVO(recipeType recipeInfo)
		{
			// Only the first product decides the icon and the resource type.
			var resourceType = (ResourcesType)recipeInfo.product[0].resourceId;
			// Example: at nursery level 2, a recipe needing level 3 is locked and one needing
			// level 2 is not.
			var itemVO = new NurseryScrollerItemVO
			{
				RecipeId = recipeInfo.Id,
				IconName = resourceType.GetSpriteName(),
				IsSelected = false,
				PremiumType = string.Empty,
				ResourceType = resourceType,
				IsLocked = recipeInfo.requLevel > nurseryLevel,
				RequiredLevel = recipeInfo.requLevel
			};
			return itemVO;
		}

		private void OnProduce(int recipeId)
		{
			// The button stays disabled until OnProduceSuccess; NurseryService calls that callback
			// on the error path too.
			nurseryRecipesSideWidget.SetProduceButtonInteractable(false);
			NurseryService.StartProduction(recipeId, OnProduceSuccess, ScreenId.AssetId);
		}

		private void OnProduceSuccess()
		{
			nurseryRecipesSideWidget.SetProduceButtonInteractable(true);
			nurseryRecipesSideWidget.SetupRecipeInfo(currentRecipe);
		}

		private void OnRecipeSelected(int recipeId)
		{
			currentRecipe = BalancingDataService.GetBalancingData<recipeType>(recipeId);
			nurseryRecipesSideWidget.SetupRecipeInfo(currentRecipe);
		}
	}
}
