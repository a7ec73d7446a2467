/*
 * Looks up the resourceType balancing record for a resource and localizes either its name key or
 * its description key through Localize.Text.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public static class ResourcesTypeLocalizeExtensions
    {
        public static string LocalizedName(this PELSALIA.AoK.Generated.Balancing.ResourcesType resource)
        {
            // The cast to int makes the enum value the record id, so enum values and balancing ids
            // must match.
            var resourceType = BalancingDataService.GetBalancingData<resourceType>((int)resource);
            return Core.Localization.Localize.Text(resourceType.locaKey);
        }

        public static string LocalizedDescription(this PELSALIA.AoK.Generated.Balancing.ResourcesType resource)
        {
            var resourceType = BalancingDataService.GetBalancingData<resourceType>((int)resource);
            return Core.Localization.Localize.Text(resourceType.descLocakey);
        }
    }
}
