/*
 * For a non-null spend task whose resource id is 57, opens the build menu on the Decorations tab
 * with building id 1 preselected. Any other resource id does nothing.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK {
    public static class SpendResourcesExtension {

        public static void ShowMe(this SpendResourceTask task) {
            if (task == null) {
                return;
            }

            if (task.ResourceId == 57) {
                UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.BuildMenuDialogIdentifier, new BuildMenuProperties {
                    Tab = BuildMenuCategoryType.Decorations,
                    PreselectedBuildingId = 1
                }, DialogPriority.Foreground));
            }


        }
        
    }

}
