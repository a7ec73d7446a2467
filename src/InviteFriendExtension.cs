/*
 * For a non-null invite task, opens the friend menu dialog in the foreground with default
 * properties.
 */
using PELSALIA.AoK.Generated;

namespace PELSALIA.AoK {
    public static class InviteFriendExtension {

        public static void ShowMe(this InviteFriendTask task) {
            if (task == null) {
                return;
            }
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.FriendMenuDialogIdentifier, new FriendMenuDialogProperties(), DialogPriority.Foreground));
        }
        
    }

}
