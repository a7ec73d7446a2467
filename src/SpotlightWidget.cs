/*
 * Serializable description of one spotlight, extending SpriteTransformWidget. It adds a raycast
 * flag, an inverse-scale flag, an anchor preset, a size and two offsets. SpotlightController reads
 * these to lay out and sort each mask. Target is a runtime-only property, so the inspector never
 * stores it.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// A Canonical datastructure of the very common style of handling of an arrow, sprite and tween composition per animation
    /// Tailored for usage for Spotlights
    /// </summary>
    [Serializable]
    public class SpotLightWidget : SpriteTransformWidget
    {
        /// <summary>
        /// True puts the mask in the controller's raycast list; false hands it to the overlay.
        /// </summary>
        [SerializeField]
        [Tooltip("Should the spotlight have a raycast target?")]
        private bool raycastTarget;
        /// <summary>
        /// Turns the mask's ImageScaler component on or off.
        /// </summary>
        [SerializeField]
        [Tooltip("Should the spotlight scale against the aspect ratio scale")]
        private bool hasInverseScale;
        
        [SerializeField]
        [Tooltip("The anchor of the spotlight")]
        private AnchorPresets anchor;

        /// <summary>
        /// Becomes sizeDelta for every anchor preset except stretch-all.
        /// </summary>
        [SerializeField]
        [Tooltip("The size of the spotlight")] 
        private Vector2 size;

        /// <summary>
        /// Applied as offsetMin only for the stretch presets.
        /// </summary>
        [SerializeField]
        [Tooltip("Left Bottom Distances")]
        private Vector2 minOffset;

        [SerializeField]
        [Tooltip("Right Top Distances")]
        private Vector2 maxOffset;

        public bool RaycastTarget => this.raycastTarget;

        public AnchorPresets Anchor {
            get { return anchor; }
            set { anchor = value; }
        }

        public bool HasInverseScale {
            get { return hasInverseScale; }
        }

        public Vector2 MaxOffset {
            get { return maxOffset; }
            set { maxOffset = value; }
        }

        public Vector2 MinOffset {
            get { return minOffset; }
            set { minOffset = value; }
        }

        public Vector2 Size => this.size;

        /// <summary>
        /// Set at runtime to make the spotlight follow a scene object each frame.
        /// </summary>
        public Transform Target { get; set; }
    }
}
