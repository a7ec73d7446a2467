/*
 * Points an earn-resource task at its resource: ShowMeEarnResources is initialised with ResourceId
 * cast to ResourcesType and runs only if CanShowMe allows.
 */
namespace PELSALIA.AoK
{
    public static class EarnResourceExtensions
    {
        public static void ShowMe(this EarnResourceTask task)
        {
            if (task == null)
            {
                return;
            }

            ShowMeEarnResources destination = new ShowMeEarnResources();
            destination.Init((PELSALIA.AoK.Generated.Balancing.ResourcesType)task.ResourceId);
            if (destination.CanShowMe())
                destination.RunShowMe();
        }
    }
}
