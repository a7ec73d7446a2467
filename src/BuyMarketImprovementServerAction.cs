/*
 * Buys one market improvement from the server and applies the result to the local state. No client
 * prediction is made, so nothing changes until the response arrives. On success the response's
 * cost list becomes a batch of inventory deductions. The improvement is then stored at the level
 * the server returned, a pellet and a sound give feedback, and the server's buffs are merged in.
 * On failure or a lost request, player info is requested again so the local state can resync.
 */
using System;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    public class BuyMarketImprovementServerAction : AServerAction<BuyMarketImprovementRequest, BuyMarketImprovementResponse>
    {
        private readonly long playerId;
        private readonly int improvementId;


        private BuyMarketImprovementServerAction(int improvementId, Action successCallback, Action<StatusCode> failCallback)
            : base(successCallback, failCallback)
        {
            this.improvementId = improvementId;
            this.playerId = PlayerService.MyPlayerId;
        }

        /// <summary>
        /// Command number this action is sent under.
        /// </summary>
        public override int CommandId => 352;

        protected override void PredictClient()
        {
        }

        protected override void RollbackPrediction()
        {

        }

        /// <summary>
        /// Nothing was predicted, so a lost request is handled by fetching player info again.
        /// </summary>
        public override void HandleLostRequest()
        {
            PlayerInfoServerAction.Send(playerId);
        }

        public override IMessage CreateRequestMessage() {
            return new BuyMarketImprovementRequest {
                PlayerId = playerId,
                ImprovementId = improvementId
            };
        }

        /// <summary>
        /// The server gives the cost, so the deducted amounts are the server's figures rather than
        /// a value computed on the client.
        /// </summary>
        protected override void HandleResponse(BuyMarketImprovementResponse message) {
            // Each protobuf cost entry becomes a ResourceChangeVO, so the whole cost is deducted
            // in a single DecreaseValueRange call.
            ResourceChangeVO[] costs = new ResourceChangeVO[message.Cost.Count];
            for (int i = 0; i < message.Cost.Count; i++){
                costs[i] = new ResourceChangeVO((ResourcesType)message.Cost[i].TypeId, message.Cost[i].Amount);
            }

            PlayerInventoryService.DecreaseValueRange(costs);
            // The level comes from the response, so the local market reflects the server's level
            // for this improvement.
            MarketService.AddImprovement(message.Improvement.ImprovementId, message.Improvement.Level, true);
            RewardPelletsService.DropPellet(Configurations.FarmAssetConfiguration.ImprovementPelletIconName, 1, "ContractsDialog");
            AudioService.PlayInteractionSound(InteractionSoundType.SellingItems);
            // Old buffs are kept, so buffs missing from this response are not cleared.
            BuffService.UpdateWithServerData(message.Buff, BuffService.UpdateBuffEnum.ShouldKeepOldBuffs);
        }

        protected override void HandleError(BuyMarketImprovementResponse message, StatusCode statusType) {
            PlayerInfoServerAction.Send(PlayerService.MyPlayerId);
        }

        /// <summary>
        /// The constructor is private, so this method is the only way to create and queue the
        /// action.
        /// </summary>
        public static void Send(int researchId, Action successCallback, Action<StatusCode> failCallback) {
            NetworkService.Request(new BuyMarketImprovementServerAction(researchId, successCallback, failCallback));
        }
    }
}
