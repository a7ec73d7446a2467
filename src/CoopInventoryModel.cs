/*
 * Static store of coop resource amounts, two storage-capacity totals and owned profile picture
 * counts. Amounts change either by delta (ChangeValue, ChangeResourceRange) or by absolute value
 * (SetResourceRange). Each of these paths raises ResourceValueChanged with the old and new values
 * of the entries it touched. CoopInventoryService subscribes to that event and keeps the capacity
 * totals current.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public static class CoopInventoryModel
    {
        private static readonly Dictionary<ResourcesType, long> inventory = new Dictionary<ResourcesType, long>();
        private static readonly Dictionary<int, long> profilePictures = new Dictionary<int, long>();

        private static long globalStorageCapacity;
        private static long globalStorageCapacityFromOutskirts;
        public static event Action<ResourceChangeVO[]> ResourceValueChanged;

        /// <summary>
        /// Clears only resource amounts; the capacity totals and profile pictures keep their
        /// values.
        /// </summary>
        public static void Clear()
        {
            inventory.Clear();
        }

        public static void ChangeValue(ResourcesType type, long value)
        {
            // A zero delta neither creates an entry nor raises the event.
            if (value == 0)
            {
                return;
            }

            long oldValue, newValue;

            // A missing resource starts at 0, so its new value equals the delta, which can be
            // negative.
            if (!inventory.TryGetValue(type, out oldValue))
            {
                oldValue = 0;
                newValue = value;
                inventory.Add(type, newValue);
            }
            else
            {
                newValue = (oldValue + value);
                inventory[type] = newValue;
            }

            ResourceValueChanged.Dispatch(new[] { new ResourceChangeVO(type, oldValue, newValue) });
        }


        /// <summary>
        /// Absolute overwrite: OldValue in each of the caller's array elements receives the
        /// previously stored value, and that same array is dispatched, so callers see it filled in
        /// after the call.
        /// </summary>
        public static void SetResourceRange(ResourceChangeVO[] changes)
        {
            bool hasChange = false;
            for (int i = 0; i < changes.Length; i++)
            {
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
                    hasChange = true;
                }
            }

            // The event fires once for the whole batch, and only when at least one value actually
            // changed.
            if (hasChange)
            {
                ResourceValueChanged.Dispatch(changes);
            }
        }

        /// <summary>
        /// Here each input's NewValue is a delta, not a target, and negate subtracts it. Example:
        /// with 100 stored and an input of 30, the result is 70 with negate and 130 without.
        /// Results go into a fresh array, so the caller's list is left untouched.
        /// </summary>
        public static void ChangeResourceRange(IList<ResourceChangeVO> changes, bool negate)
        {
            bool hasChange = false;
            ResourceChangeVO[] internChanges = new ResourceChangeVO[changes.Count];
            for (int i = 0; i < changes.Count; i++)
            {
                long oldValue;
                if (!inventory.TryGetValue(changes[i].ResourceType, out oldValue))
                {
                    internChanges[i] = new ResourceChangeVO(changes[i].ResourceType, 0,
                        negate ? -changes[i].NewValue : changes[i].NewValue);

                    inventory.Add(internChanges[i].ResourceType, internChanges[i].NewValue);
                }
                else
                {
                    internChanges[i] = new ResourceChangeVO(changes[i].ResourceType, oldValue,
                        negate ? (oldValue - changes[i].NewValue) : (oldValue + changes[i].NewValue));
                    inventory[internChanges[i].ResourceType] = internChanges[i].NewValue;
                }

                if (internChanges[i].OldValue != internChanges[i].NewValue)
                {
                    hasChange = true;
                }
            }

            if (hasChange)
            {
                ResourceValueChanged.Dispatch(internChanges);
            }
        }

        public static long GetValue(ResourcesType type)
        {
            long value;
            // An unknown resource yields 0, because TryGetValue leaves the out value at its
            // default.
            inventory.TryGetValue(type, out value);
            return value;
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

        public static void SetProfilePictureRange(IEnumerable<ProfilePictureAmountVO> profilePics)
        {
            foreach (var profilePic in profilePics)
            {
                InternalChangeProfilePicValue(profilePic);
            }
        }

        private static void InternalChangeProfilePicValue(ProfilePictureAmountVO profilePic)
        {
            // Owning more than one of a picture is only logged; the amount is still stored as
            // given.
            if (profilePic.Amount > 1)
            {
                GGLog.LogWarning("Player owns more than one profile picture of the same kind! Picture Id: " +
                           profilePic.ProfilePicId, LogMessageType.Inventory);
            }

            if (profilePictures.ContainsKey(profilePic.ProfilePicId))
            {
                profilePictures[profilePic.ProfilePicId] = profilePic.Amount;
            }
            else
            {
                profilePictures.Add(profilePic.ProfilePicId, profilePic.Amount);
            }
        }
    }
}
