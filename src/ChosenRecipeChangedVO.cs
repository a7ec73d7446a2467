/*
 * Carries the newly chosen recipe as the payload that ContextMenuModel.ChosenRecipeChanged
 * dispatches.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class ChosenRecipeChangedVO
    {
        public readonly RecipesType NewRecipe;

        public ChosenRecipeChangedVO(RecipesType newRecipe)
        {
            NewRecipe = newRecipe;
        }
    }
}
