/*
 * Tutorial step that fires the Production trigger whenever the local player's production of the
 * configured recipe finishes while the state is active. Other players' productions and other
 * recipes are ignored.
 */
using UnityEngine;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
	public class FinishProductionAction : ATutorialAction
	{
		[SerializeField]
		[Tooltip("The product to compare if the production finished")]
		private RecipesType recipe;

		protected override void Enter()
		{
			ProductionService.ProductionFinished += OnProductionFinished;
		}

		protected override void Exit()
		{
			ProductionService.ProductionFinished -= OnProductionFinished;
		}

		private void OnProductionFinished(ProductionData productionData)
		{
			if (productionData.IsMyPlayer && productionData.RecipeId == (int) recipe)
			{
				Tutorial.SetTrigger(TutorialConstant.Production);
			}
		}
	}
}
