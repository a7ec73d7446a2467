/*
 * Turns pending inventory transfers into real inventory. Send packs the chosen transfer ids into
 * one request. On success, HandleResponse applies each category the server returns: resources,
 * stored buildings, instant-grant packages and profile pictures. It then drops every requested
 * transfer from the local pending list. On error the whole pending list is fetched again, so local
 * and server state agree.
 */
using System;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    public class ConsumePendingInventoryItemServerAction : AServerAction<ConsumePendingInventoryRequest, ConsumePendingInventoryResponse>
    {
        private readonly long   playerId;
        /// <summary>
        /// Every id here is removed from the local pending list after a successful response,
        /// whatever the response contains.
        /// </summary>
        private readonly long[] transferIds;
        private readonly string screenIdentifier;

        /// <summary>
        /// The params array lets Send pass several transfer ids in one request; the success
        /// callback goes to the base class.
        /// </summary>
        private ConsumePendingInventoryItemServerAction(Action successfulConsumedAction, string screenIdentifier, params long[] transferIds)
            : base(successfulConsumedAction)
        {
            playerId = PlayerService.MyPlayerId;
            this.transferIds = transferIds;
            this.screenIdentifier = screenIdentifier;
        }

        public override int CommandId
        {
            get { return (int)MessageTypeV2.PendingInventoryConsumeRequest; }
        }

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
            ConsumePendingInventoryRequest request = new ConsumePendingInventoryRequest { PlayerId = playerId };
            request.TransferId.AddRange(transferIds);

            return request;
        }

        protected override void HandleResponse(ConsumePendingInventoryResponse message)
        {
            // Each repeated field is checked for null before it is walked.
            if (message.Resource != null)
            {
                foreach (ItemParam item in message.Resource)
                {
                    long previousResourceAmount = PlayerInventoryService.GetValue((ResourcesType)item.TypeId);
                    // Resources whose local value already equals the server's amount are skipped,
                    // so no zero pellet is shown.
                    if (previousResourceAmount != item.Amount)
                    {
                        // The difference goes to IncreaseValue instead of the total. A local 30
                        // and a server amount of 75 give a difference of 45, used for both the
                        // pellet and the increase.
                        long difference = item.Amount - previousResourceAmount;
                        RewardPelletsService.DropPellet(FarmAssetConfiguration.GetResourceNameFromId(item.TypeId), difference, screenIdentifier);
                        PlayerInventoryService.IncreaseValue((ResourcesType)item.TypeId, difference);
                    }
                }
            }

            if (message.Building != null)
            {
                foreach (ItemParam item in message.Building)
                {
                    // Storage is keyed by building type and stage, and SetBuildingToStorage
                    // receives the server's total rather than the difference.
                    long previousBuildingAmount = BuildingStorageService.GetStorageAmount(item.TypeId, item.StageId);
                    if (previousBuildingAmount != item.Amount)
                    {
                        long difference = item.Amount - previousBuildingAmount;
                        BuildingStorageService.SetBuildingToStorage(item.TypeId, item.StageId, item.Amount);

                        buildingType buildingData  = BalancingDataService.GetBalancingData<buildingType>(item.TypeId);
                        string       previewSprite = Configurations.FarmAssetConfiguration.GetBuildingPreviewSprite(buildingData);
                        RewardPelletsService.DropPellet(previewSprite, difference);
                    }
                }
            }

            if (message.Package != null)
            {
                foreach (ItemParam item in message.Package)
                {
                    packageType package = BalancingDataService.GetBalancingData<packageType>(item.TypeId);
                    // Only packages whose balancing data both specifies and sets instantGrant are
                    // sent on for consumption; the amount is cast down to int.
                    if (package.instantGrantSpecified && package.instantGrant)
                    {
                        ConsumePackageServerAction.Send(item.TypeId, (int)item.Amount);
                    }
                }
            }

            if (message.Picture != null)
            {
                foreach (ItemParam profilePic in message.Picture)
                {
                    // Pictures already unlocked are skipped, so they get no second pellet.
                    if (PlayerInventoryService.IsProfilePictureUnlocked(profilePic.TypeId))
                    {
                        continue;
                    }

                    // The pellet shows amount 0. Storing amount 1 makes IsProfilePictureUnlocked
                    // report true from now on, because it tests for an amount above 0.
                    RewardPelletsService.DropPellet(PlayerInventoryService.GetProfilePictureAssetName(profilePic.TypeId), 0, screenIdentifier, false, true);
                    PlayerInventoryService.SetProfilePicture(new ProfilePictureAmountVO(profilePic.TypeId, 1));
                }
            }

            //Remove items from local dictionary
            for (int i = 0; i < transferIds.Length; i++)
            {
                // Removal notifies listeners, so pending-inventory views drop each consumed
                // transfer.
                PendingInventoryService.RemovePendingItemInventory(transferIds[i], true);
            }
        }

        protected override void HandleError(ConsumePendingInventoryResponse message, StatusCode statusType)
        {
            // Any failure triggers a fresh PendingInventoryInfo request, so the local list is
            // rebuilt from the server.
            PendingInventoryInfoServerAction.Send();
        }

        /// <summary>
        /// Callers name the screen for pellet drops, or pass null for the default, before listing
        /// the transfer ids.
        /// </summary>
        public static void Send(Action successfulConsumedAction, string screenIdentifier = null, params long[] transferIds)
        {
            NetworkService.Request(new ConsumePendingInventoryItemServerAction(successfulConsumedAction, screenIdentifier, transferIds), false);
        }
    }
}
