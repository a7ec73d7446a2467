/*
 * Replaces the client's copy of the coop inventory with the server's resources, stored buildings
 * and profile pictures. HandleResponse first clears the inventory and building storage. It then
 * fills building storage directly, while collecting resources and profile pictures into arrays
 * that are set at the end. Packages are not stored; each one marked for instant grant is consumed
 * through its own ConsumePackageServerAction request.
 */
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;
using System;
using static PELSALIA.AoK.Generated.Balancing.globalsType.enumActionList;

namespace PELSALIA.AoK
{
    public class CoopInventoryInfoServerAction : AServerAction<CoopInventoryInfoRequest, CoopInventoryInfoResponse>
    {
        private readonly long coopId;
        private readonly long playerId;

        public CoopInventoryInfoServerAction() : base() { }

        private CoopInventoryInfoServerAction(Action successCallback, Action<StatusCode> failureCallback, long coopId,
            long playerId) : base(successCallback, failureCallback)
        {
            this.coopId = coopId;
            this.playerId = playerId;
        }

        public override int CommandId => (int)COOP_INVENTORY_INFO;
        public override IMessage CreateRequestMessage()
        {
            return new CoopInventoryInfoRequest
            {
                PlayerId = playerId,
                CoopId = coopId,
            };
        }

        protected override void PredictClient()
        {
        }

        protected override void RollbackPrediction()
        {
        }

        protected override void HandleError(CoopInventoryInfoResponse message, StatusCode statusType)
        {
        }

        protected override void HandleResponse(CoopInventoryInfoResponse message)
        {
            // Clearing first makes the response a full snapshot, so anything the server no longer
            // lists disappears locally.
            CoopInventoryService.Clear();
            CoopBuildingStorageModel.ClearAllStoredBuildings();
            var serverResources = new ResourceChangeVO[message.Resource.Count];
            // Add Resources

            for (int index = 0; index < serverResources.Length; index++)
            {
                var param = message.Resource[index];
                // TypeId is cast straight to ResourcesType, so server ids must equal the balancing
                // enum values.
                serverResources[index] = new ResourceChangeVO((ResourcesType)param.TypeId, param.Amount);
            }

            // Add Buildings
            for (int i = 0; i < message.Building.Count; i++)
            {
                var param = message.Building[i];
                // Buildings go into storage immediately, unlike resources and profile pictures,
                // which are set after all the loops.
                CoopBuildingStorageService.SetBuildingToStorage(param.TypeId, param.StageId, param.Amount);
            }

            // Add Packages
            for (int i = 0; i < message.Package.Count; i++)
            {
                var param = message.Package[i];
                var pkgDef = BalancingDataService.GetBalancingData<packageType>(param.TypeId);
                // instantGrant counts only when instantGrantSpecified is also true; other packages
                // in the response are skipped here.
                if (pkgDef.instantGrantSpecified && pkgDef.instantGrant)
                {
                    // Amount is cast to int for the consume request.
                    ConsumePackageServerAction.Send(param.TypeId, (int)param.Amount);
                }
            }

            // Add Profile Pictures
            var pfpAmounts = new ProfilePictureAmountVO[message.ProfilePicture.Count];
            for (int i = 0; i < message.ProfilePicture.Count; i++)
            {
                var param = message.ProfilePicture[i];
                pfpAmounts[i] = new ProfilePictureAmountVO(param.TypeId, param.Amount);
            }

            // Resources and profile pictures are applied together, after every entry has been
            // converted.
            CoopInventoryService.SetValueRange(serverResources);
            CoopInventoryService.SetProfilePictureRange(pfpAmounts);
        }

        public override void HandleLostRequest()
        {
        }

        public static void Send(long coopId, long playerId, Action successCallback = null,
            Action<StatusCode> failureCallback = null)
        {
            NetworkService.Request(new CoopInventoryInfoServerAction(successCallback, failureCallback, coopId, playerId));
        }
    }
}
