/*
 * For a non-null happiness task, opens the build menu on its Decorations tab. No dialog priority
 * is passed, unlike the other build-menu calls here.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using UnityEngine;

namespace PELSALIA.AoK {

    public static class HaveHappinessExtensions {

        public static void ShowMe(this HaveHappinessTask task) {
            if (task == null) {
                return;
            }

            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.BuildMenuDialogIdentifier, new BuildMenuProperties() {
                Tab = BuildMenuCategoryType.Decorations,
            }));
        }
    }
}
