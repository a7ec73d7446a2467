// Stand-in for Unity UI's GraphicRaycaster: finds the raycast-target Graphics of its Canvas under a screen point from their RectTransforms, as Unity does (no pixels: every point inside a rect hits).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects { None = 0, TwoD = 1, ThreeD = 2, All = 3 }

        [SerializeField] private bool m_IgnoreReversedGraphics = true;
        [SerializeField] private BlockingObjects m_BlockingObjects = BlockingObjects.None;

        public bool ignoreReversedGraphics { get => m_IgnoreReversedGraphics; set => m_IgnoreReversedGraphics = value; }
        public BlockingObjects blockingObjects { get => m_BlockingObjects; set => m_BlockingObjects = value; }

        private Canvas canvas => GetComponent<Canvas>();

        public override Camera eventCamera
        {
            get
            {
                var c = canvas;
                if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay || (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null)) return null;
                return c.worldCamera != null ? c.worldCamera : Camera.main;
            }
        }

        public override int sortOrderPriority => canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay ? canvas.sortingOrder : base.sortOrderPriority;

        /// <summary>
        /// ignoreReversedGraphics and blockingObjects are stored but not read here. Unity uses them
        /// to skip graphics that face away from the camera and to let 2D or 3D colliders in front
        /// block the hit.
        /// </summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var c = canvas;
            if (c == null) return;
            Camera cam = eventCamera;
            var graphics = c.GetComponentsInChildren<Graphic>();
            var hits = new List<(Graphic g, int depth)>();
            for (int i = 0; i < graphics.Length; i++)
            {
                Graphic g = graphics[i];
                if (!g.isActiveAndEnabled || !g.raycastTarget || g.rectTransform == null || g.GetComponentInParent<Canvas>() != c) continue;
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, cam)) continue;
                if (!PassesFilters(g, eventData.position, cam)) continue;
                // The depth recorded is the graphic's index in GetComponentsInChildren order, not
                // the renderer depth Unity sorts by.
                hits.Add((g, i));
            }
            // Later siblings are drawn on top, so the deepest graphic comes first.
            hits.Sort((a, b) => b.depth.CompareTo(a.depth));
            foreach (var (g, depth) in hits)
            {
                float distance = cam == null ? 0f : Vector3.Dot(cam.transform.rotation * Vector3.forward, g.rectTransform.position - cam.transform.position);
                if (cam != null && distance < 0f) continue;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject, module = this, distance = distance, screenPosition = eventData.position,
                    index = resultAppendList.Count, depth = depth, sortingLayer = c.sortingLayerID, sortingOrder = c.sortingOrder,
                    worldPosition = g.rectTransform.position,
                });
            }
        }

        // Each ICanvasRaycastFilter up the hierarchy must accept the point; a CanvasGroup that does not block raycasts lets it through.
        private static bool PassesFilters(Graphic g, Vector2 sp, Camera cam)
        {
            bool ignoreParents = false;
            for (var t = g.transform; t != null; t = t.parent)
            {
                foreach (var comp in t.GetComponents<Component>())
                {
                    if (comp is Behaviour b && !b.enabled) continue;
                    if (comp is CanvasGroup group)
                    {
                        if (ignoreParents) continue;
                        if (!group.blocksRaycasts) return false;
                        if (group.ignoreParentGroups) ignoreParents = true;
                    }
                    else if (comp is ICanvasRaycastFilter filter && !filter.IsRaycastLocationValid(sp, cam)) return false;
                }
                if (t.GetComponent<Canvas>() is Canvas canvas && canvas.overrideSorting) break;
            }
            return true;
        }
    }
}
