/*
 * Action entry for a pending coop invitation, tied to the main farm so the service switches there
 * before the click runs. The click opens the invitation dialog with the invitation fetched at that
 * moment, and the entry is parked, not removed.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK {
    public class CoopInvitationActionButtonElement: AActionButtonElement {
        public override ActionButtonType ActionType {
            get { return ActionButtonType.CoopInvitation; }
        }

        public override FarmsType FarmsType {
            get { return FarmsType.MainFarm; }
        }

        public override bool RemoveOnClick {
            get { return false; }
        }

        public override void OnClick() {
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.PendingCoopInvitationDialogIdentifier, 
                new PendingCoopInvitationDialogProperties(CoopService.GetPendingCoopInvitation()), DialogPriority.Foreground));
        }
    }
}
