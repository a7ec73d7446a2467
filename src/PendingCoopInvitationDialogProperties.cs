/*
 * Carries the coop invitation that the pending invitation dialog reads to request and show the
 * inviting coop.
 */
namespace PELSALIA.AoK
{
    public class PendingCoopInvitationDialogProperties : IUIProperties
    {
        public readonly CoopInvitationData CoopInvitationData;

        public PendingCoopInvitationDialogProperties(CoopInvitationData coopInvitationData)
        {
            this.CoopInvitationData = coopInvitationData;
        }
    }
}
