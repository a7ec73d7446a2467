/*
 * Collects the loyalty points that coop members earned for the player and credits them before the
 * server answers. PredictClient caches the current point records, sums their Lp into grantedLP,
 * clears the records, credits that sum and drops a reward pellet. RollbackPrediction uses the same
 * cache and sum to undo this. HandleResponse corrects only the difference between grantedLP and
 * the server amount, and HandleLostRequest reloads help info and inventory instead of guessing the
 * outcome.
 */
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using static PELSALIA.AoK.Generated.Balancing.globalsType.enumActionList;

namespace PELSALIA.AoK
{
    public class CollectCoopHelpPointsServerAction : AServerAction<CollectCoopPointsRequest, CollectCoopPointsResponse>
    {
        private readonly long playerId;
        private readonly long coopId;
        /// <summary>
        /// Snapshot of the records taken in PredictClient, so that RollbackPrediction can put them
        /// back.
        /// </summary>
        private CoopPointsRecord[] cachedPointRecords;
        private long grantedLP;

        /// <summary>
        /// The player and coop ids are read when the action is built, so MyPlayer must already be
        /// set at that point.
        /// </summary>
        private CollectCoopHelpPointsServerAction()
        {
            playerId = PlayerService.MyPlayerId;
            coopId = PlayerService.MyPlayer.CoopId;
        }

        public override int CommandId => (int)COOP_COLLECT_POINTS;

        protected override void PredictClient()
        {
            cachedPointRecords = CoopService.GetPointsRecords();
            // grantedLP is the plain sum of every record's Lp; for example, records of 30 and 20
            // give 50.
            foreach (var entry in cachedPointRecords)
            {
                grantedLP += entry.Lp;
            }

            // We allow permanent subscribers to request the CoopInfo, this causes the events registerd on this be fired twice on success and failure
            CoopService.SetPointRecords(null);
            PlayerInventoryService.IncreaseValue(ResourcesType.LoyaltyPoints, grantedLP);
            RewardPelletsService.DropPellet(FarmAssetConfiguration.GetResourceNameFromId((int)ResourcesType.LoyaltyPoints), grantedLP, identifier: "CoopMenuDialog");
        }

        protected override void RollbackPrediction()
        {
            // We allow permanent subscribers to request the CoopInfo, this causes the events registerd on this be fired twice on success and failure
            CoopService.SetPointRecords(cachedPointRecords);
            PlayerInventoryService.DecreaseValue(ResourcesType.LoyaltyPoints, grantedLP);
        }

        public override void HandleLostRequest()
        {
            // Reload Data
            // ReSharper disable PossibleNullReferenceException
            // Because the coop could have changed during the reload time don't fetch the members again Action = null
            CoopHelpInfoServerAction.Send(null, null);
            InventoryInfoServerAction.Send(PlayerService.MyPlayerId, null, null);
            // ReSharper restore PossibleNullReferenceException
        }

        public override IMessage CreateRequestMessage()
        {
            return new CollectCoopPointsRequest
            {
                PlayerId = playerId,
                CoopId = coopId
            };
        }

        protected override void HandleResponse(CollectCoopPointsResponse message)
        {
            // Only a mismatch is corrected. With 50 predicted and 60 from the server, 10 more
            // points are credited along with a pellet; with 60 predicted and 50 returned, 10 are
            // removed without a pellet.
            if (grantedLP != message.Amount)
            {
                GGLog.LogWarning(
                    $"Mismatch between predicted and response amount of Lp on collect points! Granted: {grantedLP} , Server: {message.Amount}",
                    LogMessageType.GamePlay);
                if (grantedLP < message.Amount)
                {
                    var deltaAmount = message.Amount - grantedLP;
                    PlayerInventoryService.IncreaseValue(ResourcesType.LoyaltyPoints, deltaAmount);
                    RewardPelletsService.DropPellet(FarmAssetConfiguration.GetResourceNameFromId((int)ResourcesType.LoyaltyPoints), deltaAmount, identifier: "CoopMenuDialog");
                }
                else
                {
                    var deltaAmount = grantedLP - message.Amount;
                    PlayerInventoryService.DecreaseValue(ResourcesType.LoyaltyPoints, deltaAmount);
                }
            }
        }

        protected override void HandleError(CollectCoopPointsResponse message, StatusCode statusType)
        {
        }

        /// <summary>
        /// Takes no arguments and passes no callbacks, because the ids come from the current
        /// player.
        /// </summary>
        public static void Send()
        {
            NetworkService.Request(new CollectCoopHelpPointsServerAction());
        }
    }
}
