// Stand-in for Unity's RectTransform: holds anchors, pivot and size; no layout is computed.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Vector3 anchoredPosition3D
        {
            get => localPosition;
            set => localPosition = value;
        }
        /// <summary>
        /// Built from sizeDelta alone, so it matches Unity only when anchorMin equals anchorMax;
        /// Unity also adds the anchor span times the parent's size.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
        public Vector2 offsetMin
        {
            get => new Vector2(anchoredPosition.x - sizeDelta.x * pivot.x, anchoredPosition.y - sizeDelta.y * pivot.y);
            set
            {
                var o = offsetMin; float dx = value.x - o.x, dy = value.y - o.y;
                sizeDelta = new Vector2(sizeDelta.x - dx, sizeDelta.y - dy);
                anchoredPosition = new Vector2(anchoredPosition.x + dx * (1 - pivot.x), anchoredPosition.y + dy * (1 - pivot.y));
            }
        }
        public Vector2 offsetMax
        {
            get => new Vector2(anchoredPosition.x + sizeDelta.x * (1 - pivot.x), anchoredPosition.y + sizeDelta.y * (1 - pivot.y));
            set
            {
                var o = offsetMax; float dx = value.x - o.x, dy = value.y - o.y;
                sizeDelta = new Vector2(sizeDelta.x + dx, sizeDelta.y + dy);
                anchoredPosition = new Vector2(anchoredPosition.x + dx * pivot.x, anchoredPosition.y + dy * pivot.y);
            }
        }
        public void ForceUpdateRectTransforms() { }
    }
}
