/*
 * Rebuilds the local pending inventory from the server's full list. HandleResponse clears the
 * local list with notification and filters out entries the device should not see. It converts each
 * remaining server entry into a PendingInventoryItem, with one dictionary per category keyed by
 * type id and a list of profile picture ids, then adds each one with notification. A lost request
 * sends a new instance, and errors turn off the general error dialog.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Google.Protobuf;

namespace PELSALIA.AoK
{
    public class PendingInventoryInfoServerAction : AServerAction<PendingInventoryInfoRequest, PendingInventoryInfoResponse>
    {
        private readonly long playerId;

        public PendingInventoryInfoServerAction()
        {
            // Falls back to player id 0 when no player is loaded yet.
            playerId = PlayerService.MyPlayer?.PlayerId ?? 0;
        }

        public override int CommandId
        {
            get { return (int)MessageTypeV2.PendingInventoryInfoRequest; }
        }

        protected override void PredictClient()
        {
        }

        protected override void RollbackPrediction()
        {
        }

        public override void HandleLostRequest()
        {
            // A new action is queued in place of the lost one, so this request keeps retrying for
            // as long as it is lost.
            Send();
        }

        public override IMessage CreateRequestMessage()
        {
            PendingInventoryInfoRequest request = new PendingInventoryInfoRequest { PlayerId = playerId };
            return request;
        }

        protected override void HandleResponse(PendingInventoryInfoResponse message)
        {
            // Listeners see a clear before the adds, which lets views rebuild from scratch.
            PendingInventoryService.ClearPendingItemInventory(true);

            for (int i = 0; i < message.Pending.Count; i++)
            {
                PendingInventoryParam inventoryParam = message.Pending[i];
                // Filtered entries are never added locally, though they stay on the server.
                if (!IsInventoryItemValid(inventoryParam))
                {
                    continue;
                }

                // The server's creation time is shifted onto the local startup clock. With a
                // server value of -20 received at 100 seconds after startup, CreationTime becomes
                // 80, and AgeInSeconds at 130 seconds reads 50.
                PendingInventoryItem pendingItem = new PendingInventoryItem
                {
                    TransferId = inventoryParam.TransferId,
                    SourceId   = inventoryParam.SourceId,
                    CreationTime = inventoryParam.CreationTime + (int)TimeUtil.RealTimeSinceStartup,
                    TypeId     = inventoryParam.TypeId
                };

                // Empty or missing categories leave the matching field null, which later readers
                // have to handle.
                if (inventoryParam.Package != null && inventoryParam.Package.Count > 0)
                {
                    int count = inventoryParam.Package.Count;
                    Dictionary<int, long> packages = new Dictionary<int, long>(count);
                    for (int j = 0; j < count; j++)
                    {
                        ItemParam itemParam = inventoryParam.Package[j];
                        // If one type id appears twice, the later amount overwrites the earlier
                        // one instead of adding to it.
                        packages[itemParam.TypeId] = itemParam.Amount;
                    }

                    pendingItem.Packages = packages;
                }

                if (inventoryParam.Building != null && inventoryParam.Building.Count > 0)
                {
                    int count = inventoryParam.Building.Count;
                    Dictionary<int, long> building = new Dictionary<int, long>(count);
                    for (int j = 0; j < count; j++)
                    {
                        ItemParam itemParam = inventoryParam.Building[j];
                        building[itemParam.TypeId] = itemParam.Amount;
                    }

                    pendingItem.Buildings = building;
                }

                if (inventoryParam.Resource != null && inventoryParam.Resource.Count > 0)
                {
                    int count = inventoryParam.Resource.Count;
                    Dictionary<int, long> resources = new Dictionary<int, long>(count);
                    for (int j = 0; j < count; j++)
                    {
                        ItemParam itemParam = inventoryParam.Resource[j];
                        resources[itemParam.TypeId] = itemParam.Amount;
                    }

                    pendingItem.Resources = resources;
                }

                if (inventoryParam.Picture != null && inventoryParam.Picture.Count > 0)
                {
                    int count = inventoryParam.Picture.Count;
                    // Profile pictures keep only their ids, and duplicates stay in the list.
                    List<int> profilePics = new List<int>(count);
                    for (int j = 0; j < count; j++)
                    {
                        ItemParam itemParam = inventoryParam.Picture[j];
                        profilePics.Add(itemParam.TypeId);
                    }

                    pendingItem.ProfilePictures = profilePics;
                }

                PendingInventoryService.AddPendingItemInventory(pendingItem, true);
            }
        }

        protected override void HandleError(PendingInventoryInfoResponse message, StatusCode statusType)
        {
            // Failures here stay silent, with no general error dialog.
            ShowGeneralErrorDialog = false;
        }

        public static void Send()
        {
            NetworkService.Request(new PendingInventoryInfoServerAction(), false);
        }

        /// <summary>
        /// An entry is dropped only when its type is the brand-specific gift type and the device
        /// brand string lacks that brand's name; every other entry passes.
        /// </summary>
        private static bool IsInventoryItemValid(PendingInventoryParam inventoryParam)
        {
            if ((int)PendingInventoryType.SonyGift == inventoryParam.TypeId && !DeviceInfoService.GetDeviceBrand().Contains("Sony"))
            {
                return false;
            }

            return true;
        }
    }
}
