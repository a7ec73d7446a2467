/*
 * Places a static, non-interactive building preview on the isometric grid. Unlike the draggable
 * ghost, it uses the full extents as its size and the given tile position unchanged. The rotation
 * swaps the axes and mirrors the transform, and the indicator and optional sorting group are set
 * to order 33.
 */
using PELSALIA.AoK.Generated.Balancing;
using IsoTools;
using UnityEngine;
using UnityEngine.Rendering;

namespace PELSALIA.AoK
{
    public sealed class PreviewBuilding : IsoObject
    {
        [SerializeField] private float spriteScaleFactor = 9.5f;

        [Header("Placement indicator")]
        [SerializeField] private SpriteRenderer placeableIndicator;
        [SerializeField] private SortingGroup sortingGroup;

        private readonly Quaternion mirrorQuaternion = Quaternion.Euler(0,180,0);

        public void SetBuilding(buildingType buildingType, Vector2 tileStartPosition, bool isRotated)
        {
            // The full extents are used with no minus one, so a 3 by 2 building rotated gets sizeX
            // 2 and sizeY 3.
            sizeX = isRotated ? buildingType.yExtent : buildingType.xExtent;
            sizeY = isRotated ? buildingType.xExtent : buildingType.yExtent;
            transform.localRotation = isRotated ? mirrorQuaternion : Quaternion.identity;
            tilePosition = tileStartPosition;
            placeableIndicator.sortingOrder = 33;
            // The indicator is scaled by the unrotated extents times 9.5, so an xExtent of 3 gives
            // 28.5.
            placeableIndicator.transform.localScale = new Vector3(buildingType.xExtent * spriteScaleFactor, buildingType.yExtent * spriteScaleFactor, 0);
            if(sortingGroup != null)
            {
                sortingGroup.sortingOrder = 33;
            }
        }
    }
}
