using System;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Serializable]
    [CreateAssetMenu(fileName = "FenceSetupConfig.asset", menuName = "Configurations/FenceSetup")]
    public class FenceSetupConfiguration : ScriptableObject
    {
        /// <summary>
        /// Offset of the fence, which depending on the situation is applied in X or Y
        /// </summary>
        public Vector2 FenceOffset;

        /// <summary>
        /// Setups for each compoment: south, west, north, east
        /// </summary>
        public FenceSetupList[] Dict;

        /// <summary>
        /// A gate permits south to exit (it should be building dependent)
        /// </summary>
        public bool FenceSupportsGate = true;
    }


    [Serializable]
    public class FenceSetupList
    {
        /// <summary>
        /// Each entry pairs the fence sprite with the dirt sprite under it, each with its own
        /// position, sorting layer and flip.
        /// </summary>
        public FenceSetup[] List;
        public ColliderSetup ColliderSetup;
    }
    
    [Serializable]
    public class FenceSetup
    {
        public FenceSpriteSetup Fence;
        public FenceSpriteSetup Dirt;
    }
    
    [Serializable]
    public class FenceSpriteSetup
    {
        public Vector3 LocalPosition;
        public int SpriteLayer;
        public bool FlipX;
        public bool FlipY;
    }

    /// <summary>
    /// One offset for each side, applied when IsActive is set. The collider size is shared across
    /// all sides.
    /// </summary>
    [Serializable]
    public class ColliderSetup
    {
        public bool IsActive;
        public Vector2 ColliderSize;
        public Vector2 NorthOffset;
        public Vector2 EastOffset;
        public Vector2 SouthOffset;
        public Vector2 WestOffset;
    }
}
