/*
 * Places a Unity UI RectTransform by named presets. SetAnchor writes the offset into
 * anchoredPosition and turns an anchor preset into anchorMin and anchorMax corners through
 * SetAnchors. SetPivot turns a pivot preset into a pivot. anchoredPosition is where the pivot sits
 * relative to the anchors, so the anchor preset picks the point of the parent the offset is
 * measured from, and the pivot preset picks the point of the rect that lands there.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    public static class RectTransformExtensions
    {
        /// <summary>
        /// Sets the anchors to the preset and places the transform at the offset from them. None
        /// only sets the position.
        /// </summary>
        public static void SetAnchor(this RectTransform source, AnchorPresets anchor, float offsetX = 0f, float offsetY = 0f)
        {
            // Example: SetAnchor(TopRight, -10, -10) anchors at the parent's top right corner, so
            // the rect's pivot ends up 10 units left of that corner and 10 units below it.
            source.anchoredPosition = new Vector2(offsetX, offsetY);

            // Any value without a case, not only None, leaves the anchors as they were, while the
            // position above is still written.
            switch (anchor)
            {
                case AnchorPresets.TopLeft: SetAnchors(source, 0f, 1f, 0f, 1f); break;
                case AnchorPresets.TopCenter: SetAnchors(source, 0.5f, 1f, 0.5f, 1f); break;
                case AnchorPresets.TopRight: SetAnchors(source, 1f, 1f, 1f, 1f); break;
                case AnchorPresets.MiddleLeft: SetAnchors(source, 0f, 0.5f, 0f, 0.5f); break;
                case AnchorPresets.MiddleCenter: SetAnchors(source, 0.5f, 0.5f, 0.5f, 0.5f); break;
                case AnchorPresets.MiddleRight: SetAnchors(source, 1f, 0.5f, 1f, 0.5f); break;
                case AnchorPresets.BottomLeft: SetAnchors(source, 0f, 0f, 0f, 0f); break;
                case AnchorPresets.BottonCenter: SetAnchors(source, 0.5f, 0f, 0.5f, 0f); break;
                case AnchorPresets.BottomRight: SetAnchors(source, 1f, 0f, 1f, 0f); break;
                // In the stretch presets min and max differ on one axis, so the rect's edges
                // follow the parent along that axis; VertStretchLeft spans y from 0 to 1 at x 0.
                case AnchorPresets.VertStretchLeft: SetAnchors(source, 0f, 0f, 0f, 1f); break;
                case AnchorPresets.VertStretchRight: SetAnchors(source, 1f, 0f, 1f, 1f); break;
                case AnchorPresets.VertStretchCenter: SetAnchors(source, 0.5f, 0f, 0.5f, 1f); break;
                case AnchorPresets.HorStretchTop: SetAnchors(source, 0f, 1f, 1f, 1f); break;
                case AnchorPresets.HorStretchMiddle: SetAnchors(source, 0f, 0.5f, 1f, 0.5f); break;
                case AnchorPresets.HorStretchBottom: SetAnchors(source, 0f, 0f, 1f, 0f); break;
                case AnchorPresets.StretchAll: SetAnchors(source, 0f, 0f, 1f, 1f); break;
            }
        }

        /// <summary>
        /// Arguments come as both min coordinates and then both max ones, so HorStretchTop's (0, 1,
        /// 1, 1) gives anchorMin (0, 1) and anchorMax (1, 1).
        /// </summary>
        static void SetAnchors(RectTransform source, float minX, float minY, float maxX, float maxY)
        {
            source.anchorMin = new Vector2(minX, minY);
            source.anchorMax = new Vector2(maxX, maxY);
        }

        /// <summary>
        /// None leaves the pivot as it is.
        /// </summary>
        public static void SetPivot(this RectTransform source, PivotPresets preset)
        {
            // Pivot coordinates are fractions of the rect's own size, measured from its
            // bottom-left corner; SetPivot(TopRight) with SetAnchor(TopRight) puts the rect's top
            // right corner at the offset.
            switch (preset)
            {
                case PivotPresets.TopLeft: source.pivot = new Vector2(0f, 1f); break;
                case PivotPresets.TopCenter: source.pivot = new Vector2(0.5f, 1f); break;
                case PivotPresets.TopRight: source.pivot = new Vector2(1f, 1f); break;
                case PivotPresets.MiddleLeft: source.pivot = new Vector2(0f, 0.5f); break;
                case PivotPresets.MiddleCenter: source.pivot = new Vector2(0.5f, 0.5f); break;
                case PivotPresets.MiddleRight: source.pivot = new Vector2(1f, 0.5f); break;
                case PivotPresets.BottomLeft: source.pivot = new Vector2(0f, 0f); break;
                case PivotPresets.BottomCenter: source.pivot = new Vector2(0.5f, 0f); break;
                case PivotPresets.BottomRight: source.pivot = new Vector2(1f, 0f); break;
            }
        }
    }
}
