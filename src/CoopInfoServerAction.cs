/*
 * Loads one coop's data and, for the player's own coop, the state of its running project.
 * HandleResponse merges the returned coop into any cached CoopData through CoopFactory.Build and
 * stores it with SetCoop; for any other coop it stops there. The project data then either becomes
 * the running project or ends it, and ending it also resets the contribution list.
 */
#region NameSpaceImports

using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using System;
using UnityEngine;
using static PELSALIA.AoK.Generated.Balancing.globalsType.enumActionList;

#endregion

namespace PELSALIA.AoK
{
    public class CoopInfoServerAction : AServerAction<CoopInfoRequest, CoopInfoResponse>
    {
        private readonly long playerId;

        private readonly long coopId;

        public CoopInfoServerAction() : base() { }

        /// <summary>
        /// No failure callback is passed to the base, only the success callback from Send.
        /// </summary>
        private CoopInfoServerAction(long coopId, Action successCallback) : base(successCallback, null)
        {
            RetryOnReconnect = true;
            playerId = PlayerService.MyPlayerId;
            this.coopId = coopId;
            RetryOnReconnect = true;
        }

        public override int CommandId => (int)COOP_INFO;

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
            return new CoopInfoRequest
            {
                PlayerId = playerId,
                CoopId = coopId
            };
        }

        protected override void HandleResponse(CoopInfoResponse message)
        {
            if (message.Coop == null)
            {
                Debug.Log("ATTENTION: Coop is null in CoopInfoServer Action, please talk to server. " +
                "Happens after project complete and coop get xp! Weird is an other coop info arrived afterwards with a coop");
            }
            else
            {
                var coop = CoopService.GetCoop(message.Coop.Id);

                // Build updates the cached instance in place when one exists and creates a new
                // CoopData otherwise.
                coop = CoopFactory.Build(message.Coop, coop);

                CoopService.SetCoop(coop);
                // Project data in the response is applied only to the player's own coop.
                if (coop.Id != CoopService.MyCoopId)
                    return;
            }

            // This is also reached when message.Coop is null, so a response without a coop still
            // updates the project state.
            if (message.Project != null && !message.Project.Completed)
            {
                // Received project is not completed, set it, this also triggers the event
                CoopProjectsService.SetRunningProject(message.Project);
            }
            else
            {
                // No running project so also trigger the event
                CoopProjectsService.FinishRunningProject(message.Project != null && message.Project.Completed);
                // With no running project, the contribution list is emptied and marked out of
                // date.
                CoopProjectsService.UpdateContributionList(null);
                CoopProjectsService.ContributionUpToDate = false;
            }
        }

        protected override void HandleError(CoopInfoResponse message, StatusCode statusType)
        {
        }

        public static void Send(long coopId, Action successCallback = null)
        {
            NetworkService.Request(new CoopInfoServerAction(coopId, successCallback));
        }
    }
}
