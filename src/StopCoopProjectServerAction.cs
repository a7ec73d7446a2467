/*
 * Asks the server to stop a coop project under command 162 and ends it locally when the reply
 * names the running project. Send creates the action with the id of the project to stop. The
 * player and coop ids are read from the services at that moment. Prediction, rollback, error and
 * lost-request handling do nothing here.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class StopCoopProjectServerAction : AServerAction<StopCoopProjectRequest, StopCoopProjectResponse>
    {
        private readonly long playerId;
        private readonly long coopId;
        private readonly int projectId;

        /// <summary>
        /// Public constructor that leaves every id at 0. Send uses the private constructor instead.
        /// </summary>
        public StopCoopProjectServerAction()
        {
        }

        private StopCoopProjectServerAction(int projectId) : base()
        {
            this.playerId = PlayerService.MyPlayerId;
            this.coopId = CoopService.MyCoopId;
            this.projectId = projectId;
        }

        public override int CommandId => 162;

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
            return new StopCoopProjectRequest()
            {
                PlayerId = playerId,
                CoopId = coopId,
                ProjectId = projectId
            };
        }

        /// <summary>
        /// A reply for any other project id leaves local state untouched. The project data is
        /// looked up by the running project's type id, not by its data id. It is marked as not
        /// running before FinishRunningProject is called with false.
        /// </summary>
        protected override void HandleResponse(StopCoopProjectResponse message)
        {
            if (CoopProjectsService.RunningProjectDataId == message.ProjectId)
            {
                CoopProjectData coopProject = CoopProjectsService.GetProject(CoopProjectsService.RunningProjectTypeId);
                if (coopProject != null)
                {
                    coopProject.IsRunning = false;
                }

                CoopProjectsService.FinishRunningProject(false);
            }
        }

        protected override void HandleError(StopCoopProjectResponse message, StatusCode statusType)
        {
        }

        public static void Send(int projectId)
        {
            var action = new StopCoopProjectServerAction(projectId);
            NetworkService.Request(action);
        }
    }
}
