/*
 * Asks the server to start a coop project of a given type and difficulty under command 161. It
 * then syncs the running project and the contribution state from the reply. Player and coop ids
 * are captured when Send creates the action. On success the returned project becomes the running
 * one or is finished. On error the coop info is fetched again.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    public class StartCoopProjectServerAction : AServerAction<StartCoopProjectRequest, StartCoopProjectResponse>
    {
        private readonly long playerId;
        private readonly long coopId;
        private readonly int projectTypeId;
        private readonly int difficulty;

        private StartCoopProjectServerAction(int projectTypeId, int difficulty) : base()
        {
            this.projectTypeId = projectTypeId;
            this.difficulty = difficulty;
            this.playerId = PlayerService.MyPlayerId;
            this.coopId = CoopService.MyCoopId;
        }

        public override int CommandId => 161;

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
            return new StartCoopProjectRequest()
            {
                PlayerId = playerId,
                CoopId = coopId,
                TypeId = projectTypeId,
                Difficulty = difficulty
            };
        }

        protected override void HandleResponse(StartCoopProjectResponse message)
        {
            // Three cases. A returned project that is not completed becomes the running project. A
            // completed one finishes the running project with true. A missing project finishes it
            // with false.
            if (message.Project != null && !message.Project.Completed)
            {
                CoopProjectsService.SetRunningProject(message.Project);
            }
            else
            {
                CoopProjectsService.FinishRunningProject(message.Project != null && message.Project.Completed);
            }

            // Runs in every response case, so the contribution list is reset to null and then
            // marked up to date.
            CoopProjectsService.UpdateContributionList(null);
            CoopProjectsService.ContributionUpToDate = true;
        }

        /// <summary>
        /// Requests fresh coop info for the coop id captured at construction, so local state can be
        /// resynced after a failed start.
        /// </summary>
        protected override void HandleError(StartCoopProjectResponse message, StatusCode statusType)
        {
            CoopInfoServerAction.Send(coopId, null);
        }

        public static void Send(int projectTypeId, int difficulty)
        {
            var action = new StartCoopProjectServerAction(projectTypeId, difficulty);
            NetworkService.Request(action);
        }
    }
}
