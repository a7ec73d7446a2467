/*
 * Loads the player's whole inventory from the server and replaces the local copy. HandleResponse
 * first empties the local resources and stored buildings. It then restores buildings from the
 * response, sends a consume request for each instant-grant package, and finally writes all
 * resources and profile pictures in one batch each. Because it clears first, anything missing from
 * the response is gone locally afterwards. The action is marked to retry on reconnect.
 */
using System;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    public class InventoryInfoServerAction : AServerAction<InventoryInfoRequest, InventoryInfoResponse>
    {
        private readonly long playerId;

        /// <summary>
        /// Leaves the player id at 0 and sets no retry flag; Send uses the private constructor
        /// instead.
        /// </summary>
        public InventoryInfoServerAction()
        {
        }

        private InventoryInfoServerAction(long playerId, Action sucessCallback, Action<StatusCode> failureCallback)
            : base(sucessCallback, failureCallback)
        {
            this.playerId = playerId;
            // Marks this request to be resent after a reconnect.
            RetryOnReconnect = true;
        }

        public override int CommandId
        {
            get { return (int)MessageTypeV2.InventoryInfoRequest; }
        }

        public override IMessage CreateRequestMessage()
        {
            InventoryInfoRequest request = new InventoryInfoRequest { PlayerId = playerId };
            return request;
        }

        protected override void PredictClient()
        {
        }

        protected override void RollbackPrediction()
        {
        }

        protected override void HandleError(InventoryInfoResponse message, StatusCode statusType)
        {
        }

        protected override void HandleResponse(InventoryInfoResponse message)
        {
            // Only resources and stored buildings are cleared here; profile pictures are
            // overwritten per id later and not removed.
            PlayerInventoryService.Clear();
            BuildingStorageModel.ClearAllStoredBuildings();

            // Resources are gathered first and applied in a single SetValueRange call at the end,
            // after the buildings and package requests.
            ResourceChangeVO[] resourceAmounts = new ResourceChangeVO[message.Resource.Count];
            for (int i = 0; i < resourceAmounts.Length; i++)
            {
                ItemParam item = message.Resource[i];
                resourceAmounts[i] = new ResourceChangeVO((ResourcesType)item.TypeId, item.Amount);
            }

            for (int i = 0; i < message.Building.Count; i++)
            {
                ItemParam item = message.Building[i];
                BuildingStorageService.SetBuildingToStorage(item.TypeId, item.StageId, item.Amount);
            }

            // Instant-grant packages are not stored; each one triggers a
            // ConsumePackageServerAction with its amount cast to int.
            for (int i = 0; i < message.Package.Count; i++)
            {
                ItemParam item = message.Package[i];
                packageType package = BalancingDataService.GetBalancingData<packageType>(item.TypeId);
                if (package.instantGrantSpecified && package.instantGrant)
                {
                    ConsumePackageServerAction.Send(item.TypeId, (int)item.Amount);
                }
            }

            ProfilePictureAmountVO[] profilePicAmounts = new ProfilePictureAmountVO[message.ProfilePicture.Count];
            for (int i = 0; i < message.ProfilePicture.Count; i++)
            {
                ItemParam item = message.ProfilePicture[i];
                profilePicAmounts[i] = new ProfilePictureAmountVO(item.TypeId, item.Amount);
            }

            // Resources and pictures are written last, each as one batch call.
            PlayerInventoryService.SetValueRange(resourceAmounts);
            PlayerInventoryService.SetProfilePictureRange(profilePicAmounts);
        }

        public override void HandleLostRequest()
        {
        }

        /// <summary>
        /// Both callbacks are optional and go to the base class as success and failure handlers.
        /// </summary>
        public static void Send(long playerId, Action sucessCallback = null, Action<StatusCode> failureCallback = null)
        {
            NetworkService.Request(new InventoryInfoServerAction(playerId, sucessCallback, failureCallback), false);
        }
    }
}
