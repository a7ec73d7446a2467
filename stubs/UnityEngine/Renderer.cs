// Stand-in for Unity's Renderer, SpriteRenderer, MeshRenderer and TrailRenderer: they hold their settings and draw nothing.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material m_Material;
        [SerializeField] private int m_SortingLayerID;
        [SerializeField] private int m_SortingOrder;
        private bool m_OwnMaterial;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        /// <summary>
        /// True whenever the renderer is enabled and its object is active; in Unity it is true only
        /// while some camera sees the renderer.
        /// </summary>
        public bool isVisible => m_Enabled && gameObject != null && gameObject.activeInHierarchy;
        public int sortingLayerID { get => m_SortingLayerID; set => m_SortingLayerID = value; }
        public string sortingLayerName { get => SortingLayer.IDToName(m_SortingLayerID); set => m_SortingLayerID = SortingLayer.NameToID(value); }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }

        public Material sharedMaterial { get => m_Material; set { m_Material = value; m_OwnMaterial = false; } }

        // As in Unity, the first read gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                // A renderer with none gets a blank one (its art is never written).
                if (m_Material == null) { m_Material = new Material((Shader)null); m_OwnMaterial = true; }
                if (!m_OwnMaterial) { m_Material = new Material(m_Material); m_OwnMaterial = true; }
                return m_Material;
            }
            set { m_Material = value; m_OwnMaterial = true; }
        }

        /// <summary>
        /// Only one material is held, so setting several keeps just the first; Unity keeps one
        /// material per submesh.
        /// </summary>
        public Material[] sharedMaterials { get => m_Material != null ? new[] { m_Material } : new Material[0]; set => sharedMaterial = value != null && value.Length > 0 ? value[0] : null; }
        public Material[] materials { get => material != null ? new[] { material } : new Material[0]; set => material = value != null && value.Length > 0 ? value[0] : null; }

        /// <summary>
        /// A zero-size box at the transform's position, which MeshRenderer and TrailRenderer also
        /// get; Unity measures the drawn geometry.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_FlipX;
        [SerializeField] private bool m_FlipY;
        [SerializeField] private SpriteDrawMode m_DrawMode;
        [SerializeField] private Vector2 m_Size = Vector2.one;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public bool flipX { get => m_FlipX; set => m_FlipX = value; }
        public bool flipY { get => m_FlipY; set => m_FlipY = value; }
        public SpriteDrawMode drawMode { get => m_DrawMode; set => m_DrawMode = value; }
        public Vector2 size { get => m_Size; set => m_Size = value; }

        // The sprite's bounds placed at the transform and scaled by it.
        public override Bounds bounds
        {
            get
            {
                if (m_Sprite == null) return base.bounds;
                Bounds b = m_Sprite.bounds;
                return new Bounds(transform.TransformPoint(b.center), Vector3.Scale(b.size, transform.lossyScale));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class TrailRenderer : Renderer
    {
        [SerializeField] private float m_Time = 5f;
        [SerializeField] private bool m_Emitting = true;

        public float time { get => m_Time; set => m_Time = value; }
        public bool emitting { get => m_Emitting; set => m_Emitting = value; }
        public void Clear() { }
    }

    // Sorting layers: only Unity's "Default" (id 0) exists unless a name is asked for, which then gets its own id.
    public static class SortingLayer
    {
        private static readonly System.Collections.Generic.List<string> s_Names = new System.Collections.Generic.List<string> { "Default" };

        public static int NameToID(string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            int i = s_Names.IndexOf(name);
            if (i < 0) { s_Names.Add(name); i = s_Names.Count - 1; }
            return i;
        }

        public static string IDToName(int id) => id >= 0 && id < s_Names.Count ? s_Names[id] : "<unknown layer>";
    }
}
