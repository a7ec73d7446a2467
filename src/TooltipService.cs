/*
 * Static entry point that passes tooltip and info box requests on as events to their subscribers,
 * such as TooltipController; requests with null or empty text are dropped before any event fires.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    public static class TooltipService
    {
        public static readonly Vector2 TopRightInfoBoxOffset = new Vector2(30f, 30f);

        public static event System.Action<string, Vector3, FarmSpaceType, int> TooltipDroped;
        public static event System.Action<string, Vector3, Vector2, float> InfoBoxVisible;
        public static event System.Action<float> InfoBoxInvisible;

        /// <summary>
        /// By default the tooltip goes in screen space with no extra height.
        /// </summary>
        public static void DropTooltip(string localizedText, Vector3 position, FarmSpaceType space = FarmSpaceType.Screenspace, int heightOffset = 0)
        {
            if (string.IsNullOrEmpty(localizedText))
                return;

            TooltipDroped.Dispatch(localizedText, position, space, heightOffset);
        }
        
        public static void ShowInfoBox(string localizedText, Vector3 position, Vector2 offset, float maxTextWidth = 500f)
        {
            if (string.IsNullOrEmpty(localizedText))
                return;

            InfoBoxVisible.Dispatch(localizedText, position, offset, maxTextWidth);
        }
        
        /// <summary>
        /// Unlike the show methods, this has no text to check, so it always dispatches, with a one
        /// second delay by default.
        /// </summary>
        public static void HideInfoBox(float delay = 1f)
        {
            InfoBoxInvisible.Dispatch(delay);
        }
    }
}
