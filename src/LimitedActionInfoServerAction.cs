/*
 * Requests the own player's limited actions and copies each returned entry into PlayerService
 * through SetActionLimit. The own player id is read once, in the constructor, and RetryOnReconnect
 * is set there too. Send queues one new instance through NetworkService. The prediction, rollback,
 * error and lost-request hooks do nothing, because local state changes only when the answer
 * arrives.
 */
using Google.Protobuf;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Loads the own player's limited actions (uses left and reset times).
    /// </summary>
    public class LimitedActionInfoServerAction : AServerAction<LimitedActionInfoRequest, LimitedActionInfoResponse>
    {
        private readonly long playerId;

        public LimitedActionInfoServerAction()
        {
            playerId = PlayerService.MyPlayerId;
            RetryOnReconnect = true;
        }

        public override int CommandId => 65;

        public override IMessage CreateRequestMessage()
        {
            return new LimitedActionInfoRequest { PlayerId = playerId };
        }

        protected override void PredictClient() { }

        protected override void RollbackPrediction() { }

        protected override void HandleError(LimitedActionInfoResponse message, StatusCode statusType) { }

        protected override void HandleResponse(LimitedActionInfoResponse message)
        {
            // Only the action types listed in the answer are written; types missing from it keep
            // whatever limits they had before.
            foreach (LimitedActionParam action in message.LimitedAction)
            {
                PlayerService.SetActionLimit(action.Type, action.Amount, action.MaxAmount, action.SecondsUntilReset,
                    action.ResetDurationInSeconds, action.ResetType);
            }
        }

        public override void HandleLostRequest() { }

        public static void Send()
        {
            NetworkService.Request(new LimitedActionInfoServerAction(), false);
        }
    }
}
