/*
 * Static in-memory store for the player's inventory: resource amounts, the two parts of global
 * storage capacity, pending transfers and owned profile pictures. Resource writes raise
 * ResourceValueChanged with the old and new values. SetValue and SetResourceRange write totals,
 * while ChangeValue and ChangeResourceRange add deltas. Pending-item writes raise their events
 * only when the caller passes the notify flag. Nothing here talks to the server; the server
 * actions and services decide what is written.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public static class PlayerInventoryModel
    {
        #region Fields

        /// <summary>
        /// Resource amounts by type; a missing type reads as 0.
        /// </summary>
        private static readonly Dictionary<ResourcesType, long> inventory = new Dictionary<ResourcesType, long>();

        /// <summary>
        /// Owned count per profile picture id; any amount above 0 counts as unlocked.
        /// </summary>
        private static readonly Dictionary<int, long> profilePictures = new Dictionary<int, long>();

        /// <summary>
        /// Capacity from buildings and from outskirts is stored apart; GetGlobalStorageCapacity
        /// adds the two.
        /// </summary>
        private static long globalStorageCapacity;
        private static long globalStorageCapacityFromOutskirts;

        /// <summary>
        /// Pending transfers in insertion order, with no check for duplicate transfer ids.
        /// </summary>
        private static readonly List<PendingInventoryItem> pendingItems = new List<PendingInventoryItem>(4);

        #endregion

        #region Events

        /// <summary>
        /// Carries one or more changes, each with its old and new value.
        /// </summary>
        public static event Action<ResourceChangeVO[]> ResourceValueChanged;

        public static event Action<PendingInventoryItem> PendingInventoryItemAdded;

        public static event Action<PendingInventoryItem> PendingInventoryItemRemoved;

        public static event Action PendingInventoryCleared;

        #endregion

        #region Resources


        /// <summary>
        /// Empties only the resource amounts. Capacity, pending items and profile pictures stay as
        /// they are, and no event fires.
        /// </summary>
        public static void Clear()
        {
            inventory.Clear();
        }

        /// <summary>
        /// A type not yet stored counts as old value 0. Storing 0 for a new type adds the key but
        /// raises no event.
        /// </summary>
        public static void SetValue(ResourcesType type, long value)
        {
            long oldValue;
            if (!inventory.TryGetValue(type, out oldValue))
            {
                oldValue = 0;
                inventory.Add(type, value);
            }
            else
            {
                inventory[type] = value;
            }

            // The event fires only on a real change, carrying a one-element array.
            if (oldValue != value)
            {
                ResourceValueChanged.Dispatch(new[] { new ResourceChangeVO(type, oldValue, value) });
            }
        }

        /// <summary>
        /// Adds value as a delta. A zero delta returns before any write, and any other delta always
        /// raises an event: an old 50 with -20 stores 30 and reports 50 to 30.
        /// </summary>
        public static void ChangeValue(ResourcesType type, long value)
        {
            if (value == 0)
                return;

            long newValue;
            long oldValue;
            if (!inventory.TryGetValue(type, out oldValue))
            {
                oldValue = 0;
                newValue = value;
                inventory.Add(type, newValue);
            }
            else
            {
                newValue = oldValue + value;
                inventory[type] = newValue;
            }

            ResourceValueChanged.Dispatch(new[] { new ResourceChangeVO(type, oldValue, newValue) });
        }

        /// <summary>
        /// Writes totals in place. Each entry's OldValue is filled in on the caller's own array,
        /// and that same array is dispatched once if at least one entry changed.
        /// </summary>
        public static void SetResourceRange(ResourceChangeVO[] changes)
        {
            bool updated = false;

            for (int i = 0; i < changes.Length; i++)
            {
                // TryGetValue leaves OldValue at its default when the type is missing; the next
                // line sets it to 0 explicitly.
                if (!inventory.TryGetValue(changes[i].ResourceType, out changes[i].OldValue))
                {
                    changes[i].OldValue = 0;
                    inventory.Add(changes[i].ResourceType, changes[i].NewValue);
                }
                else
                {
                    inventory[changes[i].ResourceType] = changes[i].NewValue;
                }


                if (changes[i].OldValue != changes[i].NewValue)
                {
                    updated = true;
                }
            }

            if (updated)
            {
                ResourceValueChanged.Dispatch(changes);
            }
        }

        /// <summary>
        /// Each entry's NewValue is read as a delta, and a new array is built, so the caller's list
        /// is left untouched. With negate set, a stored 100 and a delta of 30 become 70; a missing
        /// type becomes -30.
        /// </summary>
        public static void ChangeResourceRange(IList<ResourceChangeVO> changes, bool negate)
        {
            bool updated = false;

            ResourceChangeVO[] newChanges = new ResourceChangeVO[changes.Count];
            for (int i = 0; i < changes.Count; i++)
            {
                long oldValue;
                if (!inventory.TryGetValue(changes[i].ResourceType, out oldValue))
                {
                    newChanges[i] = new ResourceChangeVO(changes[i].ResourceType, 0, negate ? -changes[i].NewValue : changes[i].NewValue);
                    inventory.Add(newChanges[i].ResourceType, newChanges[i].NewValue);
                }
                else
                {
                    // Old and resulting totals are recorded, so listeners get totals rather than
                    // the delta.
                    newChanges[i] = new ResourceChangeVO(changes[i].ResourceType, oldValue, negate ? oldValue - changes[i].NewValue : oldValue + changes[i].NewValue);
                    inventory[newChanges[i].ResourceType] = newChanges[i].NewValue;
                }

                if (newChanges[i].OldValue != newChanges[i].NewValue)
                {
                    updated = true;
                }
            }

            // One event for the whole batch, sent only if some entry actually changed.
            if (updated)
            {
                ResourceValueChanged.Dispatch(newChanges);
            }
        }

        /// <summary>
        /// Returns 0 for a type never stored, because TryGetValue leaves the out value at its
        /// default.
        /// </summary>
        public static long GetValue(ResourcesType type)
        {
            long value;
            inventory.TryGetValue(type, out value);
            return value;
        }

        // full capacity
        public static long GetGlobalStorageCapacity()
        {
            // Full capacity: 800 from buildings plus 200 from outskirts gives 1000.
            return globalStorageCapacity + globalStorageCapacityFromOutskirts;
        }

        public static void SetGlobalStorageCapacityFromBuildings(long value)
        {
            globalStorageCapacity = value;
        }

        public static long GetGlobalStorageCapacityFromBuildings()
        {
            return globalStorageCapacity;
        }

        public static void SetGlobalStorageCapacityFromOutskirts(long value)
        {
            globalStorageCapacityFromOutskirts = value;
        }

        public static long GetGlobalStorageCapacityFromOutskirts()
        {
            return globalStorageCapacityFromOutskirts;
        }

        #endregion

        #region Pending Inventory Item

        public static bool HasPendingInventoryItems()
        {
            return pendingItems.Count > 0;
        }

        /// <summary>
        /// The item is appended without checking for an existing transfer id, so a repeated add
        /// stores two entries.
        /// </summary>
        public static void AddPendingItemInventory(PendingInventoryItem pendingItem, bool notifiyAboutChange = false)
        {
            pendingItems.Add(pendingItem);

            if (notifiyAboutChange)
            {
                PendingInventoryItemAdded.Dispatch(pendingItem);
            }
        }

        /// <summary>
        /// Stops at the first matching transfer id. The event fires only when an item was actually
        /// removed and notification was requested.
        /// </summary>
        public static void RemovePendingItemInventory(long transferId, bool notifiyAboutChange = false)
        {
            PendingInventoryItem removedItem = null;
            for (int i = 0; i < pendingItems.Count; i++)
            {
                if (pendingItems[i].TransferId == transferId)
                {
                    removedItem = pendingItems[i];
                    pendingItems.RemoveAt(i);
                    break;
                }
            }

            if (removedItem != null && notifiyAboutChange)
            {
                PendingInventoryItemRemoved.Dispatch(removedItem);
            }
        }

        /// <summary>
        /// The cleared event carries no items, so listeners have to drop everything they show.
        /// </summary>
        public static void ClearPendingItemInventory(bool notifiyAboutChange = false)
        {
            pendingItems.Clear();

            if (notifiyAboutChange)
            {
                PendingInventoryCleared.Dispatch();
            }
        }

        public static List<PendingInventoryItem> GetPendingItemsByType(PendingInventoryType type)
        {
            List<PendingInventoryItem> filteredItems = new List<PendingInventoryItem>();

            for (int i = 0; i < pendingItems.Count; i++)
            {
                PendingInventoryItem item = pendingItems[i];
                if (item.Type == type)
                {
                    filteredItems.Add(item);
                }
            }

            return filteredItems;
        }

        /// <summary>
        /// Hands out the internal list itself rather than a copy.
        /// </summary>
        public static List<PendingInventoryItem> GetAllPendingItems()
        {
            return pendingItems;
        }

        #endregion

        #region Profile Picture

        public static void SetProfilePictureRange(IEnumerable<ProfilePictureAmountVO> profilePics)
        {
            foreach (ProfilePictureAmountVO profilePic in profilePics)
            {
                InternalChangeProfilePicValue(profilePic);
            }
        }

        public static void SetProfilePicture(ProfilePictureAmountVO profilePic)
        {
            InternalChangeProfilePicValue(profilePic);
        }

        /// <summary>
        /// More than one copy of a picture only logs a warning; the amount is still stored as
        /// given.
        /// </summary>
        private static void InternalChangeProfilePicValue(ProfilePictureAmountVO profilePic)
        {
            if (profilePic.Amount > 1)
            {
                GGLog.LogWarning("Player owns more than one profile picture of the same kind! Picture Id: " + profilePic.ProfilePicId, LogMessageType.Inventory);
            }

            profilePictures[profilePic.ProfilePicId] = profilePic.Amount;
        }

        /// <summary>
        /// Collects ids whose stored amount is above 0; ids stored with 0 are left out.
        /// </summary>
        public static int[] GetUnlockedProfilePicIds()
        {
            List<int> unlockedPictures = new List<int>(profilePictures.Count);

            foreach (KeyValuePair<int, long> item in profilePictures)
            {
                if (item.Value > 0)
                {
                    unlockedPictures.Add(item.Key);
                }
            }

            return unlockedPictures.ToArray();
        }

        /// <summary>
        /// Ids never stored read as 0 and count as locked.
        /// </summary>
        public static bool IsProfilePictureUnlocked(int profilePictureId)
        {
            long amount;
            profilePictures.TryGetValue(profilePictureId, out amount);
            return amount > 0;
        }

        #endregion
    }
}
