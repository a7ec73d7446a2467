/*
 * Holds the client-side state of a placed building and adds a camera helper for it. BuildingData
 * carries grid placement, footprint, level, recipe lists and shop data as filled in by
 * BuildingBuilder, and it derives its rotated footprint from the stored extents. The extension
 * method turns that footprint into a screen point and centres the main camera there.
 */
using PELSALIA.AoK.Generated.Balancing;
using IsoTools;

namespace PELSALIA.AoK
{
    public static class BuildingDataExtensions
    {
        public static void FocusBuildingInIsoView(this BuildingData building)
        {
            if (building != null)
            {
                // Converts the grid corner to screen space, then adds half of the projected
                // footprint, with extents swapped when rotated, so that the camera lands on the
                // footprint's middle rather than its corner. A null building does nothing.
                UnityEngine.Vector3 isoPos = (UnityEngine.Vector3) IsoWorld.Instance.IsoToScreen(new UnityEngine.Vector3(building.GridPosition.x, building.GridPosition.y, 0));
                UnityEngine.Vector3 buildingExtent = building.IsRotated
                                                     ? new UnityEngine.Vector3(building.YExtent, building.XExtent, 0)
                                                     : new UnityEngine.Vector3(building.XExtent, building.YExtent, 0);
                UnityEngine.Vector2 linePosCorrection = IsoWorld.Instance.IsoToScreen(buildingExtent);
                isoPos.x += linePosCorrection.x * 0.5f;
                isoPos.y += linePosCorrection.y * 0.5f;
                CameraService.MainCamera.Focus(isoPos);
            }
        }
    }
    
    public class BuildingData : BasicData
    {
        public int BuildingId;
        public int Level;
        public int Happiness;
        public int VisualLevel;

        public bool IsRotated;
        public IntVector2 GridPosition;

        private BuildingState buildingState;
        public bool StateRanOut;

        public int XmlId;
        public string Name;
        public int XExtent;
        public int YExtent;
        public string LocaKey;

        public RecipesType[] AvailableRecipes;
        public RecipesType[] BoostRecipes;
        
        public shopCategoryType ShopCategory;
        public bool IsPremium;
        public bool CanProduce;

        public string IdleIcon;

        public BuildingState BuildingState
        {
            get
            {
                return buildingState;
            }
            // Every assignment clears StateRanOut, even one that sets the same value.
            set
            {
                buildingState = value;
                StateRanOut = false;
            }
        }

        public IntVector2 CurrentDimension
        {
            get
            {
                // Rotation swaps the axes: XExtent 2 and YExtent 3 give 3 by 2 when IsRotated is
                // set.
                return IsRotated ? new IntVector2(YExtent, XExtent) : new IntVector2(XExtent, YExtent);
            }
        }

        public bool HasPosition
        {
            get
            {
                // Both extents must be positive; a building with either extent at zero counts as
                // having no position.
                return XExtent > 0 && YExtent > 0;
            }
        }

        public BuildingData(bool isMyPlayer, FarmsType farmType) : base(isMyPlayer, farmType)
        {

        }

        /// <summary>
        /// Returns false when there is no boost list or boostId is RecipesType.None. Otherwise it
        /// does a linear search of BoostRecipes.
        /// </summary>
        public bool DoesBuildingContainBoost(RecipesType boostId)
        {
            if (BoostRecipes == null || BoostRecipes.Length == 0 || boostId == RecipesType.None)
            {
                return false;
            }

            for (int i = 0; i < BoostRecipes.Length; i++)
            {
                RecipesType boostRecipesType = BoostRecipes[i];
                if (boostRecipesType == boostId)
                {
                    return true;
                }
            }

            return false;
        }

        public override string ToString()
        {
            return $"{Name} ({Level})";
        }
    }
}
