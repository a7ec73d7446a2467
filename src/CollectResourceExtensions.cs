/*
 * Sends a collect-resource task's "show me" to ShowMeObtainResources, initialised with the task's
 * recipe ids before running, with no CanShowMe check.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public static class CollectResourceExtensions
    {
        public static void ShowMe(this CollectResourceTask task)
        {
            if (task == null)
            {
                return;
            }
            ShowMeObtainResources showMe = new ShowMeObtainResources();
            showMe.Init(task.RecipesIds);
            showMe.RunShowMe();
        }
    }
}
