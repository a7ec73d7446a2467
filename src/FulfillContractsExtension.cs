/*
 * Opens the contracts dialog for a fulfil-contracts task, doing nothing when the task is null or
 * the Contracts feature is restricted.
 */
namespace PELSALIA.AoK
{
    public static class FulfillContractsExtension
    {
        public static void ShowMe(this FulfillContractsTask task)
        {
            if (task == null || FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.Contracts))
            {
                return;
            }

            MarketService.OpenContractsDialog();
        }
    }
}
