/*
 * Sends a donation of one resource to the server. The inventory drops and the caller is told the
 * amount as soon as the action is predicted. Rollback reverses both, and the callback then
 * receives the negated amount. Errors and lost requests trigger info requests so the inventory or
 * quest state is loaded again from the server.
 */
using System;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    using Protobuf = PELSALIA.AoK.Generated.Protobuf;
    using Balancing = PELSALIA.AoK.Generated.Balancing;

    public class DonateResourcesServerAction : AServerAction<DonateResourceRequest, DonateResourceResponse>
    {
        private readonly long playerId;
        private readonly int itemId;
        private readonly int amount;
        private readonly Action<int> donateSuccessfulCallback;

        /// <summary>
        /// Has no arguments, leaves every field at its default and passes no callbacks to the base
        /// class.
        /// </summary>
        public DonateResourcesServerAction()
        {
        }

        private DonateResourcesServerAction(long playerId, int itemId, int amount, Action<int> donateSuccessfulCallback)
        {
            this.playerId = playerId;
            this.itemId = itemId;
            this.amount = amount;
            this.donateSuccessfulCallback = donateSuccessfulCallback;
        }

        /// <summary>
        /// The command id is written inline here, not as a constant.
        /// </summary>
        public override int CommandId => 257;

        public override IMessage CreateRequestMessage()
        {
            return new DonateResourceRequest
            {
                PlayerId = playerId,
                ItemId = itemId,
                Amount = amount
            };
        }

        protected override void PredictClient()
        {
            // itemId is cast straight to a resource type, so the caller must pass a resource type
            // id.
            PlayerInventoryService.DecreaseValue((Balancing.ResourcesType)itemId, amount);
            // The callback runs during prediction, before the server has answered.
            donateSuccessfulCallback?.Invoke(amount);
        }

        protected override void RollbackPrediction()
        {
            PlayerInventoryService.IncreaseValue((Balancing.ResourcesType)itemId, amount);
            donateSuccessfulCallback?.Invoke(-amount);
        }

        protected override void HandleError(DonateResourceResponse message, Protobuf.StatusCode statusType)
        {
            // Not having enough resources means the local inventory is out of date, so only the
            // inventory is reloaded; any other error reloads quest info.
            if (statusType == Protobuf.StatusCode.NotEnoughResources)
            {
                InventoryInfoServerAction.Send(playerId, null, null);
            }
            else
            {
                QuestInfoServerAction.Send(playerId, null, null);
            }
        }

        protected override void HandleResponse(DonateResourceResponse message)
        {
        }

        /// <summary>
        /// The outcome is unknown, so both the inventory and quest info are reloaded.
        /// </summary>
        public override void HandleLostRequest()
        {
            InventoryInfoServerAction.Send(playerId, null, null);
            QuestInfoServerAction.Send(playerId, null, null);
        }

        public new static void Send(long playerId, int itemId, int amount, Action<int> donateSuccessfulCallback)
        {
            NetworkService.Request(new DonateResourcesServerAction(playerId, itemId, amount, donateSuccessfulCallback));
        }
    }
}
