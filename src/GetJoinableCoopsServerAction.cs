/*
 * Fetches the coops the local player can join, filtered by join policy and language, and hands
 * them to a callback supplied by the caller. The base action gets no success callback. Instead the
 * typed callback is kept in a field and called from HandleResponse with the built CoopData array.
 */
using System;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK {
    public class GetJoinableCoopsServerAction : AServerAction<JoinableCoopListRequest, JoinableCoopListResponse> {
        private readonly long playerId;
        private readonly CoopJoinPolicyType joinPolicy;
        private readonly string languageCode;

        /// <summary>
        /// This callback is kept apart from the base success callback because it takes the coop
        /// array.
        /// </summary>
        private readonly Action<CoopData[]> successCallback;


        /// <summary>
        /// The base gets null as its success callback, so results reach the caller only through
        /// successCallback.
        /// </summary>
        private GetJoinableCoopsServerAction(CoopJoinPolicyType joinPolicy, string languageCode, Action<CoopData[]> successCallback, Action<StatusCode> failureCallback) : base(null, failureCallback) {
            playerId = PlayerService.MyPlayerId;
            this.joinPolicy = joinPolicy;
            this.languageCode = languageCode;
            this.successCallback = successCallback;
        }

        public override int CommandId {
            get { return 160; }
        }

        protected override void PredictClient() { }

        protected override void RollbackPrediction() { }

        public override void HandleLostRequest() { }

        public override Google.Protobuf.IMessage CreateRequestMessage() {
            return new JoinableCoopListRequest {
                                                   PlayerId = playerId,
                                                   JoinPolicy = (int)joinPolicy,
                                                   Language = languageCode
                                               };
        }

        protected override void HandleResponse(JoinableCoopListResponse message) {
            // A missing or empty list is reported as null rather than an empty array, so callers
            // must handle null.
            if(message.Coops == null || message.Coops.Count == 0) {
                successCallback.Dispatch(null);
            }
            else {
                CoopData[] coops = new CoopData[message.Coops.Count];
                for(int i = 0; i < message.Coops.Count; i++) {
                    // Each coop is built fresh, without merging into stored data. ListIndex
                    // records its position in the reply, 0 for the first.
                    coops[i] = CoopFactory.Build(message.Coops[i]);
                    coops[i].ListIndex = i;
                }

                successCallback.Dispatch(coops);
            }
        }

        protected override void HandleError(JoinableCoopListResponse message, StatusCode statusType) { }

        public static void Send(CoopJoinPolicyType joinPolicy, string languageCode, Action<CoopData[]> successCallback, Action<StatusCode> failureCallback) {
            NetworkService.Request(new GetJoinableCoopsServerAction(joinPolicy, languageCode, successCallback, failureCallback));
        }
    }
}
