using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// OverlayComponents are used in conjunction with SpotlightComponents to allow pointer events to be blocked,
    /// without blocking everything but the highlighted audience.
    /// </summary>
    public class OverlayComponent : Image
    {
        /// <summary>
        /// All SpotlightComponents that should be dynamically updated
        /// </summary>
        public IList<SpotlightComponent> Spotlights { private get; set; }

        /// <summary>
        /// Performs a raycast within specific confines, allowing pointer events to be directed towards the appropriate collider
        /// </summary>
        /// <param name="screenPoint">Screen position of tap</param>
        /// <param name="eventCamera">Camera used to calculate recast</param>
        /// <returns></returns>
        public override bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            // With no spotlights the overlay blocks like a plain Image, and it also reports a hit
            // while inactive.
            if (!isActiveAndEnabled || Spotlights == null)
            {
                return true;
            }

            for (var i = 0; i < Spotlights.Count; i++)
            {
                // A point inside any spotlight returns false, so the tap falls through to whatever
                // is highlighted under the overlay.
                if (RectTransformUtility.RectangleContainsScreenPoint(
                    Spotlights[i].rectTransform,
                                screenPoint,
                                eventCamera))
                {
                    return false;
                }
            }

            // Outside every spotlight the normal Image test decides, so the rest of the screen
            // stays blocked.
            return base.IsRaycastLocationValid(screenPoint, eventCamera);
        }
    }
}
