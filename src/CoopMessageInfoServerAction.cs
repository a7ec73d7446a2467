/*
 * Fetches the message list for one coop from the server and passes it to the coop service. Send
 * builds the action from the given player and coop ids and hands it to the network service.
 * CreateRequestMessage fills the request from those ids, and HandleResponse turns each message
 * parameter in the reply into a CoopMessageData. Nothing is predicted or rolled back on the
 * client, and the error and lost-request hooks do nothing.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK {
    public class CoopMessageInfoServerAction : AServerAction<CoopMessageInfoRequest, CoopMessageInfoResponse> {
        private readonly long playerId;
        private readonly long coopId;

        private CoopMessageInfoServerAction(long playerId, long coopId, Action successCallback, Action<StatusCode> failureCallback) : base(successCallback, failureCallback) {
            this.playerId = playerId;
            this.coopId = coopId;
        }

        public override int CommandId {
            get { return 211; }
        }

        public override Google.Protobuf.IMessage CreateRequestMessage() {
            return new CoopMessageInfoRequest {
                PlayerId = this.playerId,
                CoopId = this.coopId,
            };
        }

        protected override void PredictClient() { }

        protected override void RollbackPrediction() { }

        protected override void HandleError(CoopMessageInfoResponse message, StatusCode statusType) { }

        protected override void HandleResponse(CoopMessageInfoResponse message) {
            // The list is sized to the parameter count up front because exactly one entry is added
            // per parameter.
            List<CoopMessageData> coopMessageDataList = new List<CoopMessageData>(message.MessageParams.Count);

            foreach(var messageParam in message.MessageParams) {
                // The three variable fields are packed in order into a three-element array, so
                // Variables[0] holds Variable1, Variables[1] holds Variable2 and Variables[2]
                // holds Variable3.
                coopMessageDataList.Add(new CoopMessageData {
                    CreationTimeStamp = messageParam.CreationTime,
                    MessageType = messageParam.MessageType,
                    Variables = new[] { messageParam.Variable1, messageParam.Variable2, messageParam.Variable3 }
                });
            }
            // An empty reply still forwards an empty array, never null.
            CoopService.ForwardMessageData(coopMessageDataList.ToArray());
        }

        public override void HandleLostRequest() { }

        public static void Send(long playerId, long coopId, Action successCallback = null, Action<StatusCode> failureCallback = null) {
            NetworkService.Request(new CoopMessageInfoServerAction(
                                       playerId: playerId,
                                       coopId: coopId,
                                       successCallback: successCallback,
                                       failureCallback: failureCallback),
                                   false);
        }
    }
}
