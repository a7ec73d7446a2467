/*
 * Server request that sends points to the given friends and collects points for the player. Send
 * queues it with the network service. On a response, the granted resource is added to the
 * inventory, the new cooldown timestamp is stored, a reward pellet is dropped in the friend menu
 * dialog, and the server point data for the friend ids echoed in the response is reset. The
 * prediction, rollback, error and lost-request handlers do nothing.
 */
using System;
using Google.Protobuf;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public class SendAndCollectFacebookPointsServerAction : AServerAction<SendAndCollectFacebookPointsRequest, SendAndCollectFacebookPointsResponse>
    {
        private readonly string[] friendIds;
        private readonly long playerId;

        private SendAndCollectFacebookPointsServerAction(string[] friendIds, long playerId, Action successCallback, Action<StatusCode> failureCallback) : base(successCallback, failureCallback) 
        {
            this.friendIds = friendIds;
            this.playerId = playerId;
        }

        public override int CommandId => 342;

        public override IMessage CreateRequestMessage()
        {
            // FriendId is a repeated field, filled through a collection initializer with the whole
            // array.
            return new SendAndCollectFacebookPointsRequest {FriendId = {friendIds}, PlayerId = playerId};
        }

        protected override void PredictClient()
        {
            
        }

        protected override void RollbackPrediction()
        {
            
        }

        protected override void HandleError(SendAndCollectFacebookPointsResponse message, StatusCode statusType)
        {
           
        }

        protected override void HandleResponse(SendAndCollectFacebookPointsResponse message)
        {
            // The item id is cast straight to ResourcesType, so server item ids are used as
            // resource type values.
            PlayerInventoryService.IncreaseValue((ResourcesType)message.ItemId, message.Amount);
            FacebookService.SetPointSendCooldownTimestamp(message.CooldownTime);
            RewardPelletsService.DropPellet(FarmAssetConfiguration.GetResourceNameFromId(message.ItemId), message.Amount,
                ScreenIdentifierType.FriendMenuDialogIdentifier.AssetId);
            // Copies the repeated field into an array for the reset.
            FacebookService.ResetServerPointData(new System.Collections.Generic.List<string>(message.FriendId).ToArray());
        }
        
        public override void HandleLostRequest()
        {
            
        }

        public static void Send(string[] friendIds, long playerId, Action successCallback = null, Action<StatusCode> failureCallback = null)
        {
            NetworkService.Request(new SendAndCollectFacebookPointsServerAction(friendIds, playerId, successCallback, failureCallback));
        }
    }
}
