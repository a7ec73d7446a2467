/*
 * Tells the server that the player used the doghouse ad bonus. The client counts one use against
 * the DoghouseAd limit right away and removes it again if the request is rolled back. A success
 * reply and an error reply leave client state as they are. The doghouse reward dialog sends it
 * after a rewarded video has been watched.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using System;

namespace PELSALIA.AoK
{
    using Protobuf = PELSALIA.AoK.Generated.Protobuf;

    public class ConsumeDogPackageBonusServerAction : AServerAction<ConsumeDogPackageBonusRequest, ConsumeDogPackageBonusResponse>
    {
        private const int kCommandId = 314;

        private readonly long playerId;

        private ConsumeDogPackageBonusServerAction(Action successCallback, Action<Protobuf.StatusCode> failureCallback) : base(successCallback, failureCallback)
        {
            playerId = PlayerService.MyPlayerId;
        }

        public override int CommandId => kCommandId;

        protected override void PredictClient()
        {
            // Counting the use before the reply lets the dialog hide the bonus at once when the
            // limit is then reached.
            PlayerService.AddUsageOnActionLimit(Protobuf.LimitedActionType.DoghouseAd);
        }

        protected override void RollbackPrediction()
        {
            // The exact inverse of PredictClient, so the limit count returns to its value before
            // the send.
            PlayerService.ReduceUsageOnActionLimit(Protobuf.LimitedActionType.DoghouseAd);
        }

        public override void HandleLostRequest()
        {
        }

        public override IMessage CreateRequestMessage()
        {
            return new ConsumeDogPackageBonusRequest()
            {
                PlayerId = playerId,
            };
        }

        protected override void HandleResponse(ConsumeDogPackageBonusResponse message)
        {
        }

        protected override void HandleError(ConsumeDogPackageBonusResponse message, Protobuf.StatusCode statusType)
        {
        }

        public new static void Send(Action successCallback = null, Action<Protobuf.StatusCode> failureCallback = null)
        {
            NetworkService.Request(new ConsumeDogPackageBonusServerAction(successCallback, failureCallback));
        }
    }
}
