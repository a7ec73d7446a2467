/*
 * Tutorial step around collecting a recipe's production. When the recipe is in the Done state
 * somewhere, it waits for a collect event for the player's own production of that recipe and then
 * fires the Production trigger. When the recipe is not in that state, it fires the trigger
 * immediately.
 */
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
	public class CollectProductionAction : ATutorialAction
	{
		[SerializeField]
		[Tooltip("The product to compare if the production is collected")]
		private RecipesType recipe;

		protected override void Enter()
		{
			if (ProductionService.IsRecipeSomewhereInState(true, (int) recipe, ProductionState.Done))
			{
				ProductionService.ProductionCollected += OnProductionCollect;
			}
			else
			{
				Tutorial.SetTrigger(TutorialConstant.Production);
			}
		}

		protected override void Exit()
		{
			ProductionService.ProductionCollected -= OnProductionCollect;
		}

		private void OnProductionCollect(ProductionData productionData)
		{
			// Collect events for other players' productions or for other recipes are ignored.
			if (productionData.IsMyPlayer && productionData.RecipeId == (int) recipe)
			{
				Tutorial.SetTrigger(TutorialConstant.Production);
			}
		}
	}
}
