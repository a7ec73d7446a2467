/*
 * Opens a number of owned packages and grants their contents locally before the server confirms.
 * The constructor resolves the package definition. PredictClient walks its resource, building and
 * profile-picture reward lists, scales each entry by the package count, applies it and drops a
 * reward pellet toward the farm management dialog. RollbackPrediction walks the same three lists
 * to take the rewards back, while the server's success and error replies change nothing further.
 */
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    public class ConsumePackageServerAction : AServerAction<ConsumePackageRequest, ConsumePackageResponse>
    {
        private readonly int packageId;
        private readonly int amount;
        private readonly packageType packageType;

        private ConsumePackageServerAction(int packageId, int amount)
        {
            this.packageId = packageId;
            this.amount = amount;
            this.packageType = BalancingDataService.GetBalancingData<packageType>(packageId);
        }

        public override int CommandId => 311;

        protected override void PredictClient()
        {
            for (var i = 0; i < packageType.resourceReward.Length; i++)
            {
                var reward = packageType.resourceReward[i];
                var resource = (ResourcesType) reward.resourceId;
                // The local amount shadows the field: this.amount is the package count, so a
                // reward of 5 wood on 3 packages grants 15.
                var amount = reward.amount * this.amount;
                
                PlayerInventoryService.IncreaseValue(resource, amount);
                
                RewardPelletsService.DropPellet(resource.GetSpriteName(), amount, nameof(FarmManagementDialog), false, false);
            }

            for (var i = 0; i < packageType.buildingReward.Length; i++)
            {
                var reward = packageType.buildingReward[i];
                var amount = reward.amount * this.amount;
                // Buildings go into storage at the level of the definition's first stage.
                var building = BalancingDataService.GetBalancingData<buildingType>(reward.buildingId);
                
                BuildingStorageService.AddBuildingToStorage(building.id, building.stage[0].level, amount);
                
                // The pellet shows the building's preview sprite for level 1, whatever the stored
                // stage level is.
                RewardPelletsService.DropPellet(Configurations.FarmAssetConfiguration.GetBuildingPreviewSprite(building.id, 1), amount, nameof(FarmManagementDialog), false, false);
            }

            for (var i = 0; i < packageType.pictureReward.Length; i++)
            {
                var reward = packageType.pictureReward[i];
                var amount = reward.amount * this.amount;
                
                // Each picture reward passes its scaled amount to SetProfilePicture.
                PlayerInventoryService.SetProfilePicture(new ProfilePictureAmountVO(reward.pictureId, amount));
                
                RewardPelletsService.DropPellet(PlayerInventoryService.GetProfilePictureAssetName(reward.pictureId), amount, nameof(FarmManagementDialog), false, false);
            }
        }

        protected override void RollbackPrediction()
        {
            // Reverses resource rewards with the same scaling as the prediction, so the inventory
            // returns to its prior value.
            for (var i = 0; i < packageType.resourceReward.Length; i++)
            {
                var reward = packageType.resourceReward[i];
                PlayerInventoryService.DecreaseValue((ResourcesType)reward.resourceId, reward.amount * amount);
            }
            
            for (var i = 0; i < packageType.buildingReward.Length; i++)
            {
                var reward = packageType.buildingReward[i];
                var building = BalancingDataService.GetBalancingData<buildingType>(reward.buildingId);
                // Removes reward.amount multiplied by the package count, as PredictClient added.
                BuildingStorageService.RemoveBuildingFromStorage(building.id, building.stage[0].level, reward.amount * amount);
            }

            for (var i = 0; i < packageType.pictureReward.Length; i++)
            {
                var reward = packageType.pictureReward[i];
                PlayerInventoryService.SetProfilePicture(new ProfilePictureAmountVO(reward.pictureId, 0));
            }
        }

        public override void HandleLostRequest()
        {

        }

        public override IMessage CreateRequestMessage()
        {
            return new ConsumePackageRequest
            {
                PlayerId = PlayerService.MyPlayerId,
                PackageId = packageId,
                Amount = amount
            };
        }

        /// <summary>
        /// Rewards were already granted in PredictClient, so a success reply needs no further
        /// change.
        /// </summary>
        protected override void HandleResponse(ConsumePackageResponse message)
        {

        }

        protected override void HandleError(ConsumePackageResponse message, StatusCode statusType)
        {

        }

        /// <summary>
        /// No callbacks can be attached here, so callers learn nothing of the outcome.
        /// </summary>
        public static void Send(int packageId, int amount)
        {
            NetworkService.Request(new ConsumePackageServerAction(packageId, amount), false);
        }
    }
}
