/*
 * Shows a building preview of a chosen type at a tile position, optionally rotated, or hides the
 * preview when the type is None. Exit leaves the preview as it is, so it stays after this step
 * ends unless something else hides it.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class PreviewBuildingAction : ATutorialAction
    {
        [SerializeField, Tooltip("The shape of the building to be shown None = disable the preview")]
        private BuildingsType buildingType = BuildingsType.None;
        [SerializeField, Tooltip("The position where the preview should shown")]
        private Vector2 tilePosition;
        [SerializeField, Tooltip("should the preview be rotated?")]
        private bool isRotated;

        protected override void Enter()
        {
            if (buildingType != BuildingsType.None)
            {
                BuildingService.ShowPreview(buildingType, tilePosition, isRotated);
            }
            else
            {
                BuildingService.HidePreview();
            }
        }

        protected override void Exit()
        {
        }
    }
}
