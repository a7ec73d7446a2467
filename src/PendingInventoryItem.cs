/*
 * Holds one pending inventory transfer on the client. It stores the transfer id, the source id, a
 * creation time on the local startup clock, and per-category contents. The server-side type
 * arrives as an int through the write-only TypeId and is exposed as the enum Type. Any category
 * collection can be null when the transfer has nothing of that kind, and ToString counts those as
 * 0.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Protobuf;
using UnityEngine;

namespace PELSALIA.AoK
{
    public sealed class PendingInventoryItem
    {
        public long TransferId;
        public int  SourceId;
        /// <summary>
        /// Stored in seconds relative to application startup, which is what AgeInSeconds subtracts
        /// from.
        /// </summary>
        public int  CreationTime;

        public Dictionary<int, long> Resources;
        public Dictionary<int, long> Buildings;
        public Dictionary<int, long> Packages;
        public List<int>             ProfilePictures;

        /// <summary>
        /// For implicit casting from backend
        /// </summary>
        public int TypeId
        {
            // Write-only bridge for object initializers that have a raw int; it converts the int
            // to the enum.
            set
            {
                Type = (PendingInventoryType)value;
            }
        }

        public PendingInventoryType Type { get; private set; }

        private int AgeInSeconds
        {
            // The absolute value keeps the age non-negative even if CreationTime lies ahead of the
            // current startup time.
            get { return Mathf.Abs(CreationTime - (int)TimeUtil.RealTimeSinceStartup); }
        }

        /// <summary>
        /// Current string representation of the PendingInventoryItem object.
        /// </summary>
        /// <returns>
        /// A string that represents the current PendingInventoryItem object.
        /// </returns>
        public override string ToString()
        {
            const string format = "Pending Inventory Item: Type = {0}, SourceId = {1}, TransferId = {2}, AgeInSeconds = {3}, Resources = {4}, Buildings = {5}, Packages = {6}, ProfilePictures = {7}";

            // Collections are reported by count only, with null counting as 0.
            return string.Format(format, Type, SourceId, TransferId, AgeInSeconds, Resources?.Count ?? 0, Buildings?.Count ?? 0, Packages?.Count ?? 0, ProfilePictures?.Count ?? 0);
        }
    }
}
