/*
 * Builds spotlight masks from SpotlightPanelProperties, reusing deactivated ones from a pool. Each
 * PropertiesUpdate sends all current masks back to the pool and sets the overlay color. For each
 * widget it takes a pooled mask or instantiates the template under this transform, then applies
 * anchoring, rotation, sprite, scaler and target. It sorts masks by their widget's RaycastTarget
 * flag and gives the non-raycast list to the overlay. While enabled, the controller is registered
 * with SceneInfoService.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using PELSALIA.AoK.Generated.Protobuf;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Controls and creates spotlights based on data gotten from <see cref="SpotlightPanelProperties"/>
    /// </summary>
    public class SpotlightController : MonoBehaviour
    {
        [SerializeField]
        private OverlayComponent overlay;
        [SerializeField]
        private SpotlightComponent template;
        [SerializeField] 
        private Canvas canvas;
        /// <summary>
        /// Active masks whose widget has RaycastTarget set.
        /// </summary>
        private readonly List<SpotlightComponent> visibleMasks   = new List<SpotlightComponent>();
        /// <summary>
        /// Active masks without a raycast target; this list is assigned to the overlay.
        /// </summary>
        private readonly List<SpotlightComponent> invisibleMasks = new List<SpotlightComponent>();
        /// <summary>
        /// Deactivated masks waiting for reuse; nothing here destroys them.
        /// </summary>
        private readonly List<SpotlightComponent> inActiveMasks  = new List<SpotlightComponent>();

        private void OnEnable()
        {
            SceneInfoService.Register(this);
        }

        /// <summary>
        /// Masks are only deactivated and pooled, so enabling the controller again reuses them.
        /// </summary>
        private void OnDisable()
        {
            ClearMasks(visibleMasks);
            ClearMasks(invisibleMasks);
            SceneInfoService.Remove<SpotlightController>();
        }

        /// <summary>
        /// Deactivates and pools every mask in the given list, then empties that list.
        /// </summary>
        private void ClearMasks(ICollection<SpotlightComponent> masks)
        {
            foreach (SpotlightComponent mask in masks)
            {
                mask.gameObject.SetActive(false);
                inActiveMasks.Add(mask);
            }

            masks.Clear();
        }

        /// <summary>
        /// Updates the attributes of the available spotlights
        /// </summary>
        public void PropertiesUpdate(SpotlightPanelProperties newProperties)
        {
            // Each update starts from scratch, so masks are matched to widgets by order alone, not
            // by any identity.
            ClearMasks(visibleMasks);
            ClearMasks(invisibleMasks);

            // Update Overlay
            this.overlay.color = newProperties.Color;

            // Update Masks
            for (var i = 0; i < newProperties.Masks.Length; i++)
            {
                SpotLightWidget spotlightWidget = newProperties.Masks[i];

                SpotlightComponent newMask;
                // Takes from the front of the pool; with 3 pooled masks and 5 widgets, the first 3
                // widgets reuse them and 2 masks are instantiated.
                if (inActiveMasks.Count > 0)
                {
                    newMask = inActiveMasks[0];
                    inActiveMasks.Remove(newMask);
                }
                else
                {
                    newMask = Instantiate(this.template, transform, false);
                    // Only fresh instances subscribe, so a pooled mask keeps its single
                    // subscription and never gets a second one.
                    newMask.HitRaycastObject += OnSpotlightClicked;
                }

                if (newMask != null)
                {
                    RectTransform maskRectTransform = newMask.rectTransform;
                    SetValuesBasedOnAnchoring(ref maskRectTransform, ref spotlightWidget);
                    maskRectTransform.localRotation = spotlightWidget.Rotation;
                    newMask.sprite                    = spotlightWidget.Sprite;
                    newMask.gameObject.SetActive(true);
                        
                    // Update raycast target instead of calling hierarchy sorting within spotlights
                    // target based sorting
                    newMask.ImageScaler.enabled = spotlightWidget.HasInverseScale;
                    // A non-null Target overrides the anchored position just set and moves the
                    // mask onto that object.
                    newMask.Target              = spotlightWidget.Target;
                    
                    if (spotlightWidget.RaycastTarget)
                        visibleMasks.Add(newMask);
                    else
                        invisibleMasks.Add(newMask);
                    
                }
            }

            // Only masks without a raycast target reach the overlay.
            this.overlay.Spotlights = invisibleMasks;
        }

        /// <summary>
        /// Static, so all masks share one handler and any forwarded pointer event counts as a
        /// spotlight click for the tutorial.
        /// </summary>
        private static void OnSpotlightClicked()
        {
            TutorialService.SpotLightClick();
        }

        public Canvas ParentCanvas {
            get { return canvas; }
        }

        /// <summary>
        /// SetAnchor runs first because offsets and positions are relative to the anchors. The
        /// horizontal and vertical stretch groups apply identical steps. Full stretch uses only the
        /// offsets, and every other preset uses only size and position.
        /// </summary>
        private static void SetValuesBasedOnAnchoring(ref RectTransform rTransform, ref SpotLightWidget maskData)
        {
            rTransform.SetAnchor(maskData.Anchor, 0f, 0f);

            switch (maskData.Anchor)
            {
                case AnchorPresets.HorStretchTop:
                case AnchorPresets.HorStretchMiddle:
                case AnchorPresets.HorStretchBottom:
                    rTransform.offsetMin      = maskData.MinOffset;
                    rTransform.offsetMax      = maskData.MaxOffset;
                    rTransform.sizeDelta      = maskData.Size;
                    rTransform.anchoredPosition = maskData.Position;
                    break;
                case AnchorPresets.VertStretchLeft:
                case AnchorPresets.VertStretchRight:
                case AnchorPresets.VertStretchCenter:
                    rTransform.offsetMin      = maskData.MinOffset;
                    rTransform.offsetMax      = maskData.MaxOffset;
                    rTransform.sizeDelta      = maskData.Size;
                    rTransform.anchoredPosition = maskData.Position;
                    break;
                case AnchorPresets.StretchAll:
                    rTransform.offsetMin = maskData.MinOffset;
                    rTransform.offsetMax = maskData.MaxOffset;
                    break;
                default:
                    rTransform.sizeDelta      = maskData.Size;
                    rTransform.anchoredPosition = maskData.Position;
                    break;
            }
        }
    }
    
    /// <summary>
    /// Masks must not be null, since PropertiesUpdate reads its Length; an empty array removes
    /// every spotlight.
    /// </summary>
    public class SpotlightPanelProperties : IUIProperties
    {
        public Color                Color;
        public SpotLightWidget[]    Masks;
    }
}
