/*
 * Static state shared between the context menu and the fields that show what was chosen in it. It
 * holds a chosen recipe per mapping id, one chosen boost and the clicked building. Changes to
 * recipes and to the boost are announced through the two Action fields, which listeners subscribe
 * to.
 */
using PELSALIA.AoK.Generated.Balancing;
using System;
using System.Collections.Generic;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Holds choosed boost and recipe to update chooser fields after context menu closing.
    /// </summary>
    public static class ContextMenuModel
    {
        /// <summary>
        /// Keyed by recipe mapping id; ids that are not present read as RecipesType.None through
        /// GetChosenRecipe.
        /// </summary>
        public static readonly Dictionary<int, RecipesType> ChosenRecipes
            = new Dictionary<int, RecipesType>();

        public static bool ChooseRecipeFlag = false;

        private static RecipesType chosenBoost;

        public static Action<ChosenRecipeChangedVO> ChosenRecipeChanged;
        public static Action<RecipesType> ChosenBoostChanged;


        public static RecipesType ChosenBoost
        {
            get
            {
                return chosenBoost;
            }

            set
            {
                // Only a real change dispatches, so assigning the current boost again raises no
                // event.
                if (value != chosenBoost)
                {
                    chosenBoost = value;
                    ChosenBoostChanged.Dispatch(chosenBoost);
                }
            }
        }

        public static IContextMenuObject ClickedBuilding;
        
        /// <summary>
        /// Adds the id or overwrites it, and then always dispatches, even when the same recipe is
        /// stored again.
        /// </summary>
        public static void SetChosenRecipe(int recipeMappingId, RecipesType recipeType)
        {
            ChosenRecipeChangedVO changeVO;

            if (ChosenRecipes.ContainsKey(recipeMappingId))
            {
                changeVO = new ChosenRecipeChangedVO(recipeType);
                ChosenRecipes[recipeMappingId] = recipeType;
            }
            else
            {
                changeVO = new ChosenRecipeChangedVO(recipeType);
                ChosenRecipes.Add(recipeMappingId, recipeType);
            }

            ChosenRecipeChanged.Dispatch(changeVO);
        }

        /// <summary>
        /// Unknown ids give RecipesType.None instead of throwing.
        /// </summary>
        public static RecipesType GetChosenRecipe(int recipeMappingId)
        {
            return ChosenRecipes.ContainsKey(recipeMappingId) 
                ? ChosenRecipes[recipeMappingId] 
                : RecipesType.None;
        }
    }
}
