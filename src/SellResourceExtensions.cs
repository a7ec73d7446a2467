/*
 * For a non-null sell task, opens the farm management dialog in the foreground on its Goods tab.
 * It preselects the task's resource id cast to ResourcesType, and an enum cast does no range
 * check.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK {

    public static class SellResourceExtensions {

        public static void ShowMe(this SellResourceTask task) {
            if (task == null) {
                return;
            }

            OpenFarmManagementDialog ((ResourcesType)task.ResourceId);
        }

        private static void OpenFarmManagementDialog(ResourcesType preselection) {
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.FarmManagementDialogIdentifier, new FarmManagementDialogProperties {
                Tab = FarmManagementTabType.Goods,
                PreselectedResourceType = preselection
            }, DialogPriority.Foreground));
        }

    }

}
