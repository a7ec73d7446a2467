/*
 * Asks the server to add an amount of one resource to a player and applies the server's answer
 * locally. CreateRequestMessage packs the constructor values into the request. HandleResponse
 * takes one of two paths. It either overwrites the local resource value with the server's total
 * and drops a reward pellet for the change, or it records a PendingInventoryItem when the server
 * returns a non-zero pending transfer id. The prediction, rollback, error and lost-request hooks
 * do nothing, and Send is the entry point for callers that need no success callback.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class AddResourceCheatServerAction : AServerAction<AddResourceCheatRequest, AddResourceCheatResponse>
    {
        private readonly long playerId;
        private readonly int itemId;
        private readonly long amount;
        private readonly int pendingSourceId;
        private readonly int pendingTypeId;

        /// <summary>
        /// Leaves every field at its default, so a request built from this instance carries player
        /// id 0, item id 0 and amount 0.
        /// </summary>
        public AddResourceCheatServerAction()
        {
        }

        /// <summary>
        /// Used by Send when no success callback is needed. The pending type and source ids go out
        /// with the request, but on the pending path HandleResponse reads them from the response
        /// rather than from these fields.
        /// </summary>
        private AddResourceCheatServerAction(long playerId, int itemId, long amount, int pendingTypeId = 0, int pendingSourceId = 0)
        {
            this.playerId        = playerId;
            this.itemId          = itemId;
            this.amount          = amount;
            this.pendingTypeId   = pendingTypeId;
            this.pendingSourceId = pendingSourceId;
        }

        public AddResourceCheatServerAction(long playerId, int itemId, long amount, Action successCallback, int pendingTypeId = 0, int pendingSourceId = 0)
            : base(successCallback)
        {
            this.playerId        = playerId;
            this.itemId          = itemId;
            this.amount          = amount;
            this.pendingTypeId   = pendingTypeId;
            this.pendingSourceId = pendingSourceId;
        }

        public override int CommandId
        {
            get { return (int)MessageTypeV2.CheatAddResourceRequest; }
        }

        public override IMessage CreateRequestMessage()
        {
            AddResourceCheatRequest request = new AddResourceCheatRequest { PlayerId = playerId, ItemId = itemId, Amount = amount, PendingTypeId = pendingTypeId, PendingSourceId = pendingSourceId };
            return request;
        }

        protected override void PredictClient()
        {
        }

        protected override void RollbackPrediction()
        {
        }

        protected override void HandleError(AddResourceCheatResponse message, StatusCode statusType)
        {
        }

        protected override void HandleResponse(AddResourceCheatResponse message)
        {
            // The item id from the response is cast straight to the resource enum, so both id
            // spaces have to line up.
            ResourcesType resourceType = (ResourcesType)message.ItemId;
            // A zero transfer id takes the direct path and writes the inventory now; a non-zero
            // one only queues the resource in the pending inventory.
            if (message.PendingTransferId == 0)
            {
                // The difference is taken before SetValue overwrites the local value with the
                // server's total. A local 40 and a response of 100 give a pellet of 60, and a
                // lower total gives a negative difference.
                long difference = message.Amount - PlayerInventoryService.GetValue(resourceType);
                PlayerInventoryService.SetValue(resourceType, message.Amount);

                // The pellet starts at the main camera's position with z forced to 100.
                Vector3 dropPosition = CameraService.MainCamera.CameraPosition;
                dropPosition.z = 100f;
                RewardPelletsService.DropPellet(resourceType.GetSpriteName(), difference, dropPosition);
            }
            else
            {
                // The pending entry holds just this one resource, keyed by the raw item id. It is
                // added with notification, so PendingInventoryService listeners are told about it.
                PendingInventoryItem pendingItem = new PendingInventoryItem
                {
                    TransferId = message.PendingTransferId,
                    Resources  = new Dictionary<int, long> { { message.ItemId, message.Amount } },
                    TypeId     = message.PendingTypeId,
                    SourceId   = message.PendingSourceId
                };

                PendingInventoryService.AddPendingItemInventory(pendingItem, true);
            }
        }

        public override void HandleLostRequest()
        {
        }

        public static void Send(long playerId, int itemId, long amount, int pendingTypeId = 0, int pendingSourceId = 0)
        {
            NetworkService.Request(new AddResourceCheatServerAction(playerId, itemId, amount, pendingTypeId, pendingSourceId), false);
        }
    }
}
