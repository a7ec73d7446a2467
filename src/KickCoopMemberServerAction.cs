/*
 * Removes a member from the local player's coop. Send uses the constructor without callbacks,
 * while the public constructor takes a success callback. Both constructors capture the player and
 * coop ids when built. A successful reply rebuilds the coop and its member list and marks the
 * member list up to date. An error or a lost request instead asks for fresh coop info.
 */
using System;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK {
    public class KickCoopMemberServerAction : AServerAction<KickCoopMemberRequest, KickCoopMemberResponse> {
        private readonly long playerId;
        private readonly long coopId;
        private readonly long playerIdToKick;

        /// <summary>
        /// No callbacks are passed to the base here.
        /// </summary>
        private KickCoopMemberServerAction(long playerIdToKick) {
            this.playerIdToKick = playerIdToKick;
            playerId = PlayerService.MyPlayerId;
            coopId = CoopService.MyCoopId;
        }

        public KickCoopMemberServerAction(long playerIdToKick, Action successCallback) : base(successCallback) {
            this.playerIdToKick = playerIdToKick;
            playerId = PlayerService.MyPlayerId;
            coopId = CoopService.MyCoopId;
        }

        public override int CommandId {
            get { return 154; }
        }

        protected override void PredictClient() { }

        protected override void RollbackPrediction() { }

        public override void HandleLostRequest() {
            // This uses the coop id current in the service now, not the captured one.
            CoopInfoServerAction.Send(CoopService.MyCoopId);
        }

        public override Google.Protobuf.IMessage CreateRequestMessage() {
            return new KickCoopMemberRequest {
                                                 PlayerId = playerId,
                                                 CoopId = coopId,
                                                 PlayerIdToKick = playerIdToKick
                                             };
        }

        protected override void HandleResponse(KickCoopMemberResponse message) {
            CoopData coopData = CoopService.GetCoop(message.Coop.Id);
            coopData = CoopFactory.Build(message.Coop, coopData);
            // The member list is rebuilt from the reply's members after the coop data is merged,
            // and before the coop is stored.
            CoopFactory.BuildMemberList(coopData, message.Member);
            CoopService.SetCoop(coopData);
            // The flag is set only after the coop has been stored.
            CoopService.MemberListUpToDate = true;
        }

        protected override void HandleError(KickCoopMemberResponse message, StatusCode statusType) {
            CoopInfoServerAction.Send(CoopService.MyCoopId);
        }

        public static void Send(long playerIdToKick) {
            NetworkService.Request(new KickCoopMemberServerAction(playerIdToKick));
        }
    }
}
