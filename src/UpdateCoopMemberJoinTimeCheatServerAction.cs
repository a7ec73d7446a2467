/*
 * Sends a request under command 527 that deducts a number of seconds from a coop member's join
 * time, then shortens the local countdown by the same amount. The player and coop ids are passed
 * in by the caller, not read from the services. Prediction, rollback, error and lost-request
 * handling do nothing here. Only a successful response changes local state.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    public class UpdateCoopMemberJoinTimeCheatServerAction :
        AServerAction<UpdateCoopMemberJoinTimeCheatRequest, UpdateCoopMemberJoinTimeCheatResponse>
    {
        private readonly long PlayerId;
        private readonly long CoopId;
        private readonly int SecondsToBeDeducted;
        
        private UpdateCoopMemberJoinTimeCheatServerAction (long playerId, long coopId, int secondsToBeDeducted)
        {
            PlayerId = playerId;
            CoopId = coopId;
            SecondsToBeDeducted = secondsToBeDeducted;
        }
        
        public override int CommandId => 527;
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
            return new UpdateCoopMemberJoinTimeCheatRequest()
            {
                PlayerId = PlayerId, CoopId = CoopId, SecondsToBeDeducted = SecondsToBeDeducted
            };
        }

        /// <summary>
        /// Subtracts locally rather than reading a new value from the response. For example, 3600
        /// seconds left minus 600 deducted gives 3000. Nothing here stops the result from going
        /// below zero.
        /// </summary>
        protected override void HandleResponse(UpdateCoopMemberJoinTimeCheatResponse message)
        {
            float secondsUntilUnlock =
                CoopService.GetSecondsUntilCoopProjectsUnlock() - (float) SecondsToBeDeducted;
            CoopService.SetCoopProjectsUnlockRemainingSeconds(secondsUntilUnlock);
        }

        protected override void HandleError(UpdateCoopMemberJoinTimeCheatResponse message, StatusCode statusType)
        {
        }
        
        /// <summary>
        /// Queues the action on NetworkService. The local unlock countdown changes only when the
        /// server responds with success.
        /// </summary>
        public static void Send(long playerId, long coopId, int secondsToBeDeducted)
        {
            var action = new UpdateCoopMemberJoinTimeCheatServerAction(playerId, coopId, secondsToBeDeducted);
            NetworkService.Request(action);
        }
    }
}
