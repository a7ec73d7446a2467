/*
 * Asks the server to give a member of the player's own coop a new role, acting as the local
 * player. Send takes the assigner and coop ids from PlayerService and CoopService and passes the
 * optional callbacks to the base constructor. On a response for the own coop, the member list is
 * rebuilt from the returned members and the coop is stored again. Responses for any other coop are
 * only logged.
 */
using System;
using Google.Protobuf;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public class AssignCoopMemberRoleServerAction : AServerAction<AssignCoopMemberRoleRequest, AssignCoopMemberRoleResponse>
    {
        private readonly long playerIdOfAssigner;
        private readonly long playerIdOfMember;
        private readonly long coopId;
        private readonly int newRoleId;
        
        private AssignCoopMemberRoleServerAction(Action successCallback, Action<StatusCode> failureCallback, long playerIdOfAssigner, long playerIdOfMember, long coopId, int newRoleId)
            : base(successCallback, failureCallback)
        {
            this.playerIdOfAssigner = playerIdOfAssigner;
            this.playerIdOfMember = playerIdOfMember;
            this.coopId = coopId;
            this.newRoleId = newRoleId;
        }

        public override int CommandId => 155;

        protected override void PredictClient()
        {
            
        }

        protected override void RollbackPrediction()
        {
            
        }

        public override IMessage CreateRequestMessage()
        {
            return new AssignCoopMemberRoleRequest
            {
                PlayerId = playerIdOfAssigner,
                CoopId = coopId,
                PlayerIdToAssign = playerIdOfMember,
                RoleId = newRoleId
            };
        }

        protected override void HandleResponse(AssignCoopMemberRoleResponse message)
        {
            if (message.Coop.Id == CoopService.MyCoopId)
            {
                CoopFactory.BuildMemberList(CoopService.MyCoop, message.Member);

                CoopService.SetCoop(CoopService.MyCoop);
                // This must come after SetCoop, which marks the member list stale for the own
                // coop; the list was just rebuilt, so the flag is set back to fresh.
                CoopService.MemberListUpToDate = true;
            }
            else
            {
                // The local coop data stays untouched in this case.
                GGLog.LogWarning("We received an AssignCoopMemberRoleResponse for a coop that isn't ours! Unknown coop id: " + message.Coop.Id + "; Own coop id: " + CoopService.MyCoopId, LogMessageType.Coop);
            }
        }

        protected override void HandleError(AssignCoopMemberRoleResponse message, StatusCode statusType)
        {
            
        }

        public override void HandleLostRequest()
        {
            
        }

        public static void Send(long playerIdOfMember, int newRoleId, Action successCallback = null, Action<StatusCode> failureCallback = null)
        {
            // The caller chooses only the member id and the role; the coop is always the player's
            // current one.
            NetworkService.Request(new AssignCoopMemberRoleServerAction(successCallback, failureCallback, PlayerService.MyPlayerId, playerIdOfMember, CoopService.MyCoopId, newRoleId), false);
        }
    }
}
