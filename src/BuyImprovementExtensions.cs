/*
 * Opens the right dialog for a buy-improvement quest task's "show me" action, chosen by the
 * outskirts building the task names and passing any preselection that dialog needs. A null task
 * does nothing.
 */
namespace PELSALIA.AoK
{
    public static class BuyImprovementExtensions
    {
        public static void ShowMe(this BuyImprovementTask task)
        {
            if (task == null)
            {
                return;
            }

            // OutsideBuildingId is cast straight to OutskirtsType, so the task's int must use that
            // enum's values. Any value not listed below reaches the default branch.
            switch ((Generated.Balancing.OutskirtsType)task.OutsideBuildingId)
            {
                case PELSALIA.AoK.Generated.Balancing.OutskirtsType.Academy:
                    UIService.OpenDialog(new OpenDialogVO(Generated.ScreenIdentifierType.LibraryDialogIdentifier, new LibraryMenuProperties()));
                    break;
                case PELSALIA.AoK.Generated.Balancing.OutskirtsType.Market:
                    // The market case opens the contracts dialog with its market improvement tab
                    // preselected.
                    UIService.OpenDialog(new OpenDialogVO(Generated.ScreenIdentifierType.ContractsDialogIdentifier, new ContractDialogProperties() { PreselectionTab = MarketMenuCategoryType.MarketImprovement }));
                    break;
                case PELSALIA.AoK.Generated.Balancing.OutskirtsType.ManaWell:
                    UIService.OpenDialog(new OpenDialogVO(Generated.ScreenIdentifierType.WaterTowerDialogIdentifier, new WaterTowerDialogProperties()));
                    break;
                case PELSALIA.AoK.Generated.Balancing.OutskirtsType.Nursery:
                    UIService.OpenDialog(new OpenDialogVO(Generated.ScreenIdentifierType.NurseryDialogIdentifier, new NurseryDialogProperties()));
                    break;
                // Any other building opens farm management, preselected with the static
                // BuyImprovementTask.ResourceId rather than a value read from this task.
                default:
                    OpenFarmManagementDialog((PELSALIA.AoK.Generated.Balancing.ResourcesType)BuyImprovementTask.ResourceId);
                    break;
            }
        }

        /// <summary>
        /// This dialog, unlike the ones opened in the switch, is requested with foreground
        /// priority.
        /// </summary>
        private static void OpenFarmManagementDialog(PELSALIA.AoK.Generated.Balancing.ResourcesType preselection)
        {
            UIService.OpenDialog(new OpenDialogVO(Generated.ScreenIdentifierType.FarmManagementDialogIdentifier, new FarmManagementDialogProperties()
            {
                PreselectedResourceType = preselection
            }, DialogPriority.Foreground));
        }
    }
}
