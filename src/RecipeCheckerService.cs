/*
 * A recipe counts as locked only when it specifies a required level above the player's; a null
 * recipe counts as unlocked.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK {
    public static class RecipeCheckerService {
        public static bool IsLocked(recipeType recipe) {
            return recipe != null &&
                recipe.requLevelSpecified &&
                 PlayerService.MyPlayer.Level < recipe.requLevel;
        }
    }
}
