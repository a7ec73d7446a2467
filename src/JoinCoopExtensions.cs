/*
 * For a non-null join task, opens the coop menu dialog with its Search tab preselected, passing no
 * dialog priority.
 */
using PELSALIA.AoK.Generated;

namespace PELSALIA.AoK {

    public static class JoinCoopExtensions {

        public static void ShowMe(this JoinCoopTask task) {
            if (task == null) {
                return;
            }
            CoopMenuDialogProperties properties = new CoopMenuDialogProperties {
                PreselectedTab = CoopMenuDialogProperties.CoopMenuTab.Search
            };

            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.CoopMenuDialogIdentifier, properties));
        }

    }

}
