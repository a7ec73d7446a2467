/*
 * Sends loyalty points help to the player's coop under command 156 and grants the reward on the
 * client before the server answers. PredictClient adds the configured reward and starts the
 * cooldown. RollbackPrediction undoes both. HandleResponse corrects the points to the server's
 * amount and sets the server's cooldown. A lost request triggers refreshes of help info and
 * inventory instead of guessing the outcome.
 */
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class SendCoopHelpServerAction : AServerAction<SendCoopPointsRequest, SendCoopPointsResponse>
    {
        private readonly long playerId;
        private readonly long coopId;
        /// <summary>
        /// Seconds left on the previous cooldown at prediction time, kept so rollback can restore
        /// the same remaining duration.
        /// </summary>
        private float oldCooldownRemainingTime;
        /// <summary>
        /// Points granted by the prediction. Rollback and the response check both compare against
        /// it.
        /// </summary>
        private long rewardedPoints;
        
        /// <summary>
        /// Player and coop ids are captured here, so the request targets the coop the player
        /// belonged to when the action was created.
        /// </summary>
        private SendCoopHelpServerAction()
        {
            this.playerId = PlayerService.MyPlayerId;
            this.coopId = PlayerService.MyPlayer.CoopId;
        }

        public override int CommandId => 156;

        protected override void PredictClient()
        {
            rewardedPoints = BalancingDataService.Constants.sendingLpRewardAmount;
            // The cooldown timestamp minus the current time gives remaining seconds. For example,
            // timestamp 500 at time 480 stores 20.
            oldCooldownRemainingTime = CoopService.GetCooldownTimestamp() - TimeUtil.RealTimeSinceStartup;
            
            CoopService.SetCollectCooldown(BalancingDataService.Constants.sendingLpCooldown + TimeUtil.RealTimeSinceStartup);
            PlayerInventoryService.IncreaseValue(ResourcesType.LoyaltyPoints, rewardedPoints);
            RewardPelletsService.DropPellet(FarmAssetConfiguration.GetResourceNameFromId((int)ResourcesType.LoyaltyPoints), rewardedPoints, "CoopMenuDialog");
        }

        protected override void RollbackPrediction()
        {
            // Rebuilds an absolute timestamp from the saved remaining seconds, so 20 saved seconds
            // at time 600 gives 620.
            CoopService.SetCollectCooldown(oldCooldownRemainingTime + TimeUtil.RealTimeSinceStartup);
            PlayerInventoryService.DecreaseValue(ResourcesType.LoyaltyPoints, rewardedPoints);
        }

        public override void HandleLostRequest()
        {
            CoopHelpInfoServerAction.Send();
            InventoryInfoServerAction.Send(PlayerService.MyPlayerId);
        }

        public override IMessage CreateRequestMessage()
        {
            return new SendCoopPointsRequest() {PlayerId = playerId, CoopId = coopId};
        }

        /// <summary>
        /// Adjusts only the difference. With 10 predicted and 15 from the server, it adds 5 and
        /// drops a pellet for them. With 10 predicted and 7 from the server, it removes 3 without a
        /// pellet. The server's cooldown then replaces the predicted one in every successful
        /// response.
        /// </summary>
        protected override void HandleResponse(SendCoopPointsResponse message)
        {
            if (rewardedPoints != message.Amount)
            {
                GGLog.LogWarning("Mismatch between predicted and responded amount of Lp on sending points! Granted: " + rewardedPoints + " , Server: " + message.Amount, LogMessageType.GamePlay);
                if (rewardedPoints < message.Amount)
                {
                    long pointsRest = message.Amount - rewardedPoints;
                    PlayerInventoryService.IncreaseValue(ResourcesType.LoyaltyPoints, pointsRest);
                    RewardPelletsService.DropPellet(FarmAssetConfiguration.GetResourceNameFromId((int)ResourcesType.LoyaltyPoints), pointsRest, "CoopMenuDialog");
                }
                else
                {
                    long pointsRest = rewardedPoints - message.Amount;
                    PlayerInventoryService.DecreaseValue(ResourcesType.LoyaltyPoints, pointsRest);
                }
            }
            CoopService.SetCollectCooldown(message.CooldownTime);
        }

        protected override void HandleError(SendCoopPointsResponse message, StatusCode statusType)
        {
        }

        public static void Send()
        {
            var action = new SendCoopHelpServerAction();
            NetworkService.Request(action);
        }
    }
}
