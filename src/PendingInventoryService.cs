/*
 * Static facade over the pending-inventory part of PlayerInventoryModel. Add, remove, clear and
 * query calls pass straight through to the model. The static constructor subscribes to the model's
 * three pending-inventory events and re-raises each one as this class's own event, so UI code can
 * listen here. Notifications reach these listeners only when the caller asks the model to notify.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Protobuf;
using System;
using System.Diagnostics;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public static class PendingInventoryService
    {
        #region Construction

        /// <summary>
        /// Runs before the first use of any member of this class, so the relay is in place before
        /// any call made through it.
        /// </summary>
        static PendingInventoryService()
        {
            PlayerInventoryModel.PendingInventoryItemAdded   += OnPendingInventoryModelAdded;
            PlayerInventoryModel.PendingInventoryItemRemoved += OnPendingInventoryModelRemoved;
            PlayerInventoryModel.PendingInventoryCleared     += OnPendingInventoryModelCleared;
        }

        #endregion

        #region Events

        public static event Action<PendingInventoryItem> PendingInventoryItemAdded;
        public static event Action<PendingInventoryItem> PendingInventoryItemRemoved;
        public static event Action                       PendingInventoryCleared;

        private static void OnPendingInventoryModelAdded(PendingInventoryItem pendingItem)
        {
            // Re-raises the model's event with the same item instance.
            PendingInventoryItemAdded.Dispatch(pendingItem);
        }

        private static void OnPendingInventoryModelRemoved(PendingInventoryItem pendingItem)
        {
            PendingInventoryItemRemoved.Dispatch(pendingItem);
        }

        private static void OnPendingInventoryModelCleared()
        {
            PendingInventoryCleared.Dispatch();
        }

        #endregion

        #region Methods

        [Conditional("DEBUG")]
        static void PrintPendingInventory()
        {
            List<PendingInventoryItem> pList = GetAllPendingItems();
            if (pList.Count > 0)
            {
                for (int i = 0; i < pList.Count; ++i)
                {
                }
            }
        }

        private static bool HasPendingInventoryItems()
        {
            return PlayerInventoryModel.HasPendingInventoryItems();
        }

        /// <summary>
        /// Pass true to notify listeners; the default adds silently.
        /// </summary>
        public static void AddPendingItemInventory(PendingInventoryItem pendingItem, bool notifiyAboutChange = false)
        {
            PlayerInventoryModel.AddPendingItemInventory(pendingItem, notifiyAboutChange);
        }

        /// <summary>
        /// Removes the pending item inventory.
        /// </summary>
        /// <param name="transferId">The transfer identifier.</param>
        /// <param name="notifiyAboutChange">If set to <c>true</c> via event gets send if a item got removed.</param>
        public static void RemovePendingItemInventory(long transferId, bool notifiyAboutChange = false)
        {
            // Only the first item with this transfer id is removed, and no event fires when none
            // matches.
            PlayerInventoryModel.RemovePendingItemInventory(transferId, notifiyAboutChange);
        }

        public static void ClearPendingItemInventory(bool notifiyAboutChange = false)
        {
            PlayerInventoryModel.ClearPendingItemInventory(notifiyAboutChange);
        }

        /// <summary>
        /// Gets the pending items of a specific type
        /// </summary>
        /// <returns>The pending items by type.</returns>
        /// <param name="type">Type of the pending item</param>
        public static List<PendingInventoryItem> GetPendingItemsByType(PendingInventoryType type)
        {
            // Returns a new list; the items in it are the same instances the model holds.
            return PlayerInventoryModel.GetPendingItemsByType(type);
        }

        public static List<PendingInventoryItem> GetAllPendingItems()
        {
            // Returns the model's own list, so changes to it change the stored pending inventory.
            return PlayerInventoryModel.GetAllPendingItems();
        }

        public static PendingInventoryItem GetPendingItem(long transferId)
        {
            // Linear scan over the model's list; returns the first match, or null when the id is
            // absent.
            List<PendingInventoryItem> pendingItems = PlayerInventoryModel.GetAllPendingItems();
            for (int i = 0; i < pendingItems.Count; i++)
            {
                if (pendingItems[i].TransferId == transferId)
                {
                    return pendingItems[i];
                }
            }

            return null;
        }

        #endregion
    }
}
