/*
 * Waits for the player to pick a given recipe in the context menu and then sets the Producing
 * trigger on Tutorial.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PELSALIA.AoK
{
    public class RecipeChangedAction : ATutorialAction
    {
        [Header("Use the Producing Trigger"), SerializeField]
        private RecipesType recipeType = RecipesType.None;

        protected override void Enter()
        {
            ContextMenuService.ChosenRecipeChanged += OnChosenRecipeChanged;
        }

        private void OnChosenRecipeChanged(ChosenRecipeChangedVO recipeChangedVo)
        {
            // The handler stays subscribed after a match, so each further change to the same
            // recipe sets the trigger again until Exit.
            if (recipeChangedVo.NewRecipe == recipeType)
            {
                Tutorial.SetTrigger(TutorialConstant.Production);
            }
        }

        protected override void Exit()
        {
            ContextMenuService.ChosenRecipeChanged -= OnChosenRecipeChanged;
        }
    }
}
