/*
 * Immutable pair of the inviting coop's id and the inviting player's name, both set once in the
 * constructor.
 */
namespace PELSALIA.AoK
{
    public class CoopInvitationData
    {
        public readonly long InvitingCoopId;
        public readonly string InvitingPlayerName;

        public CoopInvitationData(long invitingCoopId, string invitingPlayerName)
        {
            InvitingCoopId = invitingCoopId;
            InvitingPlayerName = invitingPlayerName;
        }
    }
}
