/*
 * Sets the Producing trigger on Tutorial once the chosen recipe is running for the player's own
 * farm, either at once in Enter or later when a production is added. Enter also marks the context
 * menu as closable.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PELSALIA.AoK
{
    public class StartProductionAction : ATutorialAction
    {
        [SerializeField, Tooltip("The product to compare if the production started")]
        private RecipesType recipe = RecipesType.None;

        protected override void Enter()
        {
            ContextMenuService.IsContextMenuClosable = true;
            // A recipe already started, half done or done counts, so the trigger is set at once
            // and no handler is attached.
            if (ProductionService.IsRecipeSomewhereInState(FarmService.CurrentFarm.IsMyPlayer, (int) recipe, ProductionState.Started) ||
                ProductionService.IsRecipeSomewhereInState(FarmService.CurrentFarm.IsMyPlayer, (int) recipe, ProductionState.Half) ||
                ProductionService.IsRecipeSomewhereInState(FarmService.CurrentFarm.IsMyPlayer, (int) recipe, ProductionState.Done))
            {
                Tutorial.SetTrigger(TutorialConstant.Production);
            }
            else
            {
                ProductionService.ProductionAdded += OnProductionAdded;
            }
        }

        protected override void Exit()
        {
            // Removing a handler that was never attached has no effect on a C# event, so Exit
            // needs no check.
            ProductionService.ProductionAdded -= OnProductionAdded;
        }

        private void OnProductionAdded(ProductionData productionData)
        {
            // Productions of other players or of other recipes are ignored.
            if (productionData.IsMyPlayer && productionData.RecipeId == (int) recipe)
            {
                Tutorial.SetTrigger(TutorialConstant.Production);
            }
        }
    }
}
