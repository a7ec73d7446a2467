/*
 * Holds static placement state for the ghost building: which building is being moved, its
 * position, and whether it is rotated or placeable. The two properties raise their events only
 * when the value actually changes, so listeners see transitions rather than every assignment. The
 * remaining fields are plain values with no notification.
 */
using System;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
    public static class MovementModel
    {
        public static event Action<bool> IsGhostBuildingPlaceableChanged;
        public static event Action<bool> RotationChanged;
        public static BuildingData BuildingData;
        public static buildingType BuildingType;
        public static Vector2 GhostBuildingPosition;

        private static bool isGhostRotated;

        public static bool IsGhostRotated
        {
            get => isGhostRotated;
            set
            {
                if (isGhostRotated != value)
                {
                    isGhostRotated = value;
                    RotationChanged?.Dispatch(value);
                }
            }
        }

        /// <summary>
        /// This starts as true, so the first assignment of true raises no event.
        /// </summary>
        private static bool isGhostBuildingPlaceable = true;

        public static bool IsGhostBuildingPlaceable
        {
            get => isGhostBuildingPlaceable;
            set
            {
                if (isGhostBuildingPlaceable != value)
                {
                    isGhostBuildingPlaceable = value;
                    IsGhostBuildingPlaceableChanged?.Dispatch(value);
                }
            }
        }
    }
}
