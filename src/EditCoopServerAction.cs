/*
 * Sends edited settings of the local player's coop to the server: description, join policy,
 * language, minimum level and internal notice. The coop name is not part of the request. Player
 * and coop ids are captured when Send builds the action. The returned coop is merged into the
 * stored record. On validation errors about names or text the generic error dialog flag is turned
 * off.
 */
using System;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK {
    public class EditCoopServerAction : AServerAction<UpdateCoopRequest, UpdateCoopResponse> {
        private readonly long playerId;
        private readonly long coopId;
        private readonly string description;
        private readonly CoopJoinPolicyType joinPolicyType;
        private readonly string language;
        private readonly int minLevel;
        private readonly string internalNotice;

        /// <summary>
        /// Both ids are fixed here in readonly fields, so the request targets the coop that was
        /// current when Send ran.
        /// </summary>
        private EditCoopServerAction(string description, CoopJoinPolicyType joinPolicy, string language, int minLevel, string internalNotice, Action successCallback, Action<StatusCode> failCallback) : base(successCallback, failCallback) {
            playerId = PlayerService.MyPlayerId;
            coopId = CoopService.MyCoopId;
            this.description = description;
            joinPolicyType = joinPolicy;
            this.language = language;
            this.minLevel = minLevel;
            this.internalNotice = internalNotice;
        }

        public override int CommandId {
            get { return 151; }
        }

        protected override void PredictClient() { }

        protected override void RollbackPrediction() { }

        public override void HandleLostRequest() { }

        /// <summary>
        /// The join policy goes out as its integer value.
        /// </summary>
        public override Google.Protobuf.IMessage CreateRequestMessage() {
            return new UpdateCoopRequest {
                                           PlayerId = playerId,
                                           Description = description,
                                           InternalNotice = internalNotice,
                                           JoinPolicy = (int)joinPolicyType,
                                           Language = language,
                                           MinLevel = minLevel,
                                           CoopId = coopId
                                       };
        }

        protected override void HandleResponse(UpdateCoopResponse message) {
            // The reply is built on top of the stored record for the same coop id, and the result
            // is set back into the service.
            CoopData coopData = CoopService.GetCoop(message.Coop.Id);
            coopData = CoopFactory.Build(message.Coop, coopData);
            CoopService.SetCoop(coopData);
        }

        protected override void HandleError(UpdateCoopResponse message, StatusCode statusType) {
            /* no more generic display for errorStates we parse here
             * errortypes being invalid length, bad word, etc.
             * we just need your name and your typed in words for stuff like this.
             */
            if(statusType == StatusCode.NameInvalid ||
               statusType == StatusCode.NameInUse ||
               statusType == StatusCode.InvalidAmount ||
               statusType == StatusCode.BadWord ||
               statusType == StatusCode.InvalidDescription
            ) {
                // This is the same set of codes as coop creation, minus the second-field bad-word
                // code. Any other code leaves the flag as it was.
                ShowGeneralErrorDialog = false;
            }
        }

        /// <summary>
        /// Both callbacks must be given because they have no defaults.
        /// </summary>
        public static void Send(string description, CoopJoinPolicyType joinPolicy, string language, int minLevel, string internalNotice, Action successCallback, Action<StatusCode> failCallback) {
            NetworkService.Request(new EditCoopServerAction(description, joinPolicy, language, minLevel, internalNotice, successCallback, failCallback));
        }
    }
}
