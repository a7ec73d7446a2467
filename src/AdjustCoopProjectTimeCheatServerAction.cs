/*
 * Sends a cheat request that sets how many seconds remain on the coop's running project. The coop
 * id and the running project id are both captured when the action is built, so the request targets
 * the project running at Send time. The response is not read, and no local state changes here.
 */
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public class AdjustCoopProjectTimeCheatServerAction : AServerAction<AdjustCoopProjectTimeCheatRequest, AdjustCoopProjectTimeCheatResponse>
    {
        private readonly long coopId;
        private readonly int projectId;
        private readonly int secondsLeft;

        private AdjustCoopProjectTimeCheatServerAction(int secondsLeft)
        {
            coopId = CoopService.MyCoopId;
            projectId = CoopProjectsService.RunningProjectDataId;
            this.secondsLeft = secondsLeft;
        }

        public override int CommandId => 523;

        protected override void PredictClient()
        {
            // nothing to do here
        }

        protected override void RollbackPrediction()
        {
            // nothing to do here
        }

        public override void HandleLostRequest()
        {
        }

        public override Google.Protobuf.IMessage CreateRequestMessage()
        {
            return new AdjustCoopProjectTimeCheatRequest
            {
                CoopId = coopId,
                ProjectId = projectId,
                SecondsLeft = secondsLeft
            };
        }

        /// <summary>
        /// The response carries nothing that is applied locally.
        /// </summary>
        protected override void HandleResponse(AdjustCoopProjectTimeCheatResponse message)
        {
        }

        protected override void HandleError(AdjustCoopProjectTimeCheatResponse message, StatusCode statusType)
        {
        }
        
        public static void Send(int secondsLeft)
        {
            NetworkService.Request(new AdjustCoopProjectTimeCheatServerAction(secondsLeft), false);
        }
    }
}
