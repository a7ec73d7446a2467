/*
 * For a non-null production task, initializes a ShowMeObtainResources helper with the task's
 * recipe ids before running only its start-production guidance.
 */
namespace PELSALIA.AoK {

    public static class StartProductionExtensions {

        public static void ShowMe(this StartProductionTask task) {
            if (task == null) {
                return;
            }

            ShowMeObtainResources showMeObtainResource = new ShowMeObtainResources();
            showMeObtainResource.Init(task.RecipesIds);
            showMeObtainResource.RunShowMeStartProductionOnly();
        }
    }
}
