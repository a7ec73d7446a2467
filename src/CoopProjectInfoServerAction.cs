/*
 * Requests the state of one coop project for the local player's coop and updates the client's
 * running-project state and contribution list from the reply. The player and coop ids are read
 * from the player and coop services when Send builds the action, not when the request goes out.
 * HandleResponse picks one of several project transitions, then refreshes the contributions and
 * marks them up to date.
 */
using System;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK {
    public class CoopProjectInfoServerAction : AServerAction<CoopProjectInfoRequest, CoopProjectInfoResponse> {
        private readonly long playerId;
        private readonly long coopId;
        private readonly int projectId;

        /// <summary>
        /// This parameterless constructor leaves all ids at zero and passes no callbacks.
        /// </summary>
        public CoopProjectInfoServerAction() {}

        private CoopProjectInfoServerAction(int projectId, Action successAction, Action<StatusCode> failAction) : base(successAction, failAction) {
            this.playerId = PlayerService.MyPlayerId;
            this.coopId = CoopService.MyCoopId;
            this.projectId = projectId;
        }

        public override int CommandId {
            get { return 206; }
        }

        protected override void PredictClient() { }

        protected override void RollbackPrediction() { }

        public override void HandleLostRequest() { }

        public override Google.Protobuf.IMessage CreateRequestMessage() {
            return new CoopProjectInfoRequest {
                PlayerId = this.playerId,
                CoopId = this.coopId,
                ProjectId = this.projectId
            };
        }

        protected override void HandleResponse(CoopProjectInfoResponse message) {
            // A project that is still open but has no time left, for example RemainingTime 0, is
            // finished as not completed. One with time left, say 120, becomes the running project.
            if(message.Project != null && !message.Project.Completed) {
                if(message.Project.RemainingTime <= 0) {
                    CoopProjectsService.FinishRunningProject(false);
                }
                else {
                    CoopProjectsService.SetRunningProject(message.Project);
                }
            }
            else if(message.Project != null) {
                // For a completed project, the running project is first switched to it when its
                // type differs, and only then finished as completed.
                if(CoopProjectsService.RunningProjectTypeId != message.Project.TypeId) {
                    CoopProjectsService.SetRunningProject(message.Project);
                }
                if(message.Project.Completed) {
                    CoopProjectsService.FinishRunningProject(true);
                }
            }
            else {
                // A reply with no project ends any running project as not completed.
                CoopProjectsService.FinishRunningProject(false);
            }

            // Points are passed only if a project is still running after the branches above;
            // otherwise null is passed.
            CoopProjectsService.UpdateContributionList(CoopProjectsService.HasRunningProject ? message.Points : null);
            CoopProjectsService.ContributionUpToDate = true;
        }

        protected override void HandleError(CoopProjectInfoResponse message, StatusCode statusType) { }

        public static void Send(int projectId, Action successAction = null, Action<StatusCode> failAction = null) {
            NetworkService.Request(new CoopProjectInfoServerAction(projectId, successAction, failAction));
        }
    }
}
