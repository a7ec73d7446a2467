/*
 * Loads the member list of a coop and stores it on the matching cached CoopData. When the response
 * has no coop, the members are applied to the player's own coop. Otherwise the coop must already
 * be cached; it is updated by CoopFactory.Build and gets a rebuilt member list. In both successful
 * cases SetCoop stores the result and MemberListUpToDate is set, and in the second case the
 * player's own entry also updates the project unlock countdown. A coop that is not cached only
 * produces a warning.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using Google.Protobuf.Collections;
using static PELSALIA.AoK.Generated.Balancing.globalsType.enumActionList;

namespace PELSALIA.AoK
{
    public class CoopMemberInfoServerAction : AServerAction<CoopMemberInfoRequest, CoopMemberInfoResponse>
    {
        private readonly long playerId;

        private readonly long coopId;

        public CoopMemberInfoServerAction() : base() { }

        /// <summary>
        /// Only a success action reaches the base constructor.
        /// </summary>
        private CoopMemberInfoServerAction(long coopId, System.Action successAction) : base(successAction) // Use Action to fetch the member status like "on vacation"
        {
            playerId = PlayerService.MyPlayerId;
            this.coopId = coopId;
        }

        public override int CommandId => (int)COOP_MEMBER_INFO;

        protected override void PredictClient()
        {
        }

        protected override void RollbackPrediction()
        {
        }

        public override void HandleLostRequest()
        {
        }

        public override IMessage CreateRequestMessage()
        {
            return new CoopMemberInfoRequest
            {
                CoopId = coopId,
                PlayerId = playerId
            };
        }

        protected override void HandleResponse(CoopMemberInfoResponse message)
        {
            if (message.Coop == null)
            {
                // We didn't receive our own coop
                var ownCoop = CoopService.MyCoop;
                if (ownCoop != null)
                {
                    // Update the member count, build the list and set the coop
                    ownCoop.MemberCount = message.Member.Count;
                    ownCoop.DataTimestamp = TimeUtil.RealTimeSinceStartup;
                    // BuildMemberList clears the existing list and refills it from message.Member.
                    CoopFactory.BuildMemberList(ownCoop, message.Member);
                    CoopService.SetCoop(ownCoop);
                    CoopService.MemberListUpToDate = true;
                }
                else
                {
                    GGLog.LogWarning(
                        "We didn't receive coop info AND our own coop is null. We can't do anything with the member list!",
                        LogMessageType.Coop);
                }
            }
            else
            {
                // We received coop, check if we already are tracking that coop
                var cachedCoop = CoopService.GetCoop(message.Coop.Id);
                if (cachedCoop != null)
                {
                    // The return value is not needed, because Build updates and returns the
                    // instance passed in.
                    CoopFactory.Build(message.Coop, cachedCoop);
                    CoopFactory.BuildMemberList(cachedCoop, message.Member);
                    RepeatedField<CoopMemberParam> members = message.Member;

                    for (int i = 0; i < members.Count; i++)
                    {
                        long pid = PlayerService.MyPlayerId;
                        // Only the player's own entry sets the countdown, and negative values
                        // become 0: -30 gives 0, while 90 stays 90. If the player is not in the
                        // list, the countdown is left unchanged.
                        if (members[i].PlayerId == pid)
                        {
                            int secondsUntilProjectUnlock = members[i].SecondsUntilCoopProjectAccess;
                            CoopService.SetCoopProjectsUnlockRemainingSeconds(secondsUntilProjectUnlock >= 0
                                ? secondsUntilProjectUnlock
                                : 0);
                        }
                    }
                    CoopService.SetCoop(cachedCoop);
                    CoopService.MemberListUpToDate = true;
                }
                else
                {
                    // Members of a coop that is not cached are discarded, and MemberListUpToDate
                    // is not set.
                    GGLog.LogWarning(
                        "We did receive a coop but couldn't retrieve it from our saved coops! Coop id: " +
                        message.Coop.Id, LogMessageType.Coop);
                }
            }
        }

        protected override void HandleError(CoopMemberInfoResponse message, StatusCode statusType)
        {
        }

        public static void Send(long coopId, System.Action successAction = null)
        {
            NetworkService.Request(new CoopMemberInfoServerAction(coopId, successAction));
        }
    }
}
