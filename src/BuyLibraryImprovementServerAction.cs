/*
 * Buys the next level of a library improvement for the own player. The request carries the player
 * id and the improvement id. On success the server's cost list is taken out of the inventory, the
 * returned book level is stored and the returned buffs are applied. On an error or a lost request,
 * the whole player info is requested again so local state follows the server.
 */
using System;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Buys the next level of a library improvement (book). Like the market improvement nothing is
    /// predicted: costs, the book level and buffs are applied once the server confirms.
    /// </summary>
    public class BuyLibraryImprovementServerAction : AServerAction<BuyLibraryImprovementRequest, BuyLibraryImprovementResponse>
    {
        private readonly long playerId;
        private readonly int improvementId;

        private BuyLibraryImprovementServerAction(int improvementId, Action successCallback, Action<StatusCode> failCallback)
            : base(successCallback, failCallback)
        {
            this.improvementId = improvementId;
            // The player id is read when the action is built in Send, so the request is for
            // whichever player was current at that moment.
            this.playerId = PlayerService.MyPlayerId;
        }

        public override int CommandId => 351;

        protected override void PredictClient()
        {
        }

        protected override void RollbackPrediction()
        {
        }

        public override void HandleLostRequest()
        {
            // With no prediction there is nothing to roll back; fetching the player info again is
            // how the client learns whether the purchase happened.
            PlayerInfoServerAction.Send(playerId);
        }

        public override IMessage CreateRequestMessage()
        {
            return new BuyLibraryImprovementRequest { PlayerId = playerId, ImprovementId = improvementId };
        }

        protected override void HandleResponse(BuyLibraryImprovementResponse message)
        {
            // The costs are built from the server's answer, not from local balancing, so the
            // amount taken matches what the server charged.
            var costs = new ResourceChangeVO[message.Cost.Count];
            for (int i = 0; i < message.Cost.Count; i++)
            {
                // Each cost's numeric TypeId is cast straight to ResourcesType, so server ids and
                // enum values must match.
                costs[i] = new ResourceChangeVO((ResourcesType)message.Cost[i].TypeId, message.Cost[i].Amount);
            }
            PlayerInventoryService.DecreaseValueRange(costs);
            // The level stored is the one the server returned, not the current level plus one.
            LibraryService.AddBook(message.Improvement.ImprovementId, message.Improvement.Level, true);
            BuffService.UpdateWithServerData(message.Buff, BuffService.UpdateBuffEnum.ShouldKeepOldBuffs);
        }

        protected override void HandleError(BuyLibraryImprovementResponse message, StatusCode statusType)
        {
            PlayerInfoServerAction.Send(playerId);
        }

        public static void Send(int improvementId, Action successCallback, Action<StatusCode> failCallback)
        {
            NetworkService.Request(new BuyLibraryImprovementServerAction(improvementId, successCallback, failCallback));
        }
    }
}
