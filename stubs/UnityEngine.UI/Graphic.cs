// Stand-in for Unity UI's Graphic, MaskableGraphic and VertexHelper: colour and material are kept; no mesh is built or drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultUI;
        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public static Material defaultGraphicMaterial => s_DefaultUI ??= new Material((Shader)null) { name = "Default UI Material" };

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public virtual Material defaultMaterial => defaultGraphicMaterial;
        public virtual Material material { get => m_Material != null ? m_Material : defaultMaterial; set => m_Material = value; }
        public virtual Material materialForRendering => material;
        public virtual Texture mainTexture => null;
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        /// <summary>
        /// Always -1 in this stub, while Unity reports the graphic's depth among the canvas's drawn
        /// graphics.
        /// </summary>
        public int depth => -1;

        public virtual void SetAllDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void Rebuild(CanvasUpdate update) { }
        public virtual void SetNativeSize() { }
        public virtual bool Raycast(Vector2 sp, Camera eventCamera) => isActiveAndEnabled;
        protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();

        /// <summary>
        /// Unity tweens the CanvasRenderer's colour over the duration and leaves color untouched.
        /// This stub sets color at once and ignores duration, ignoreTimeScale and useAlpha, and
        /// CrossFadeAlpha below likewise writes the alpha straight into color.
        /// </summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) => color = targetColor;
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { var c = color; c.a = alpha; color = c; }
    }

    public enum CanvasUpdate { Prelayout = 0, Layout = 1, PostLayout = 2, PreRender = 3, LatePreRender = 4 }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] private bool m_Maskable = true;
        public bool maskable { get => m_Maskable; set => m_Maskable = value; }
    }

    // Collects vertices and triangles for a graphic; nothing reads them here.
    public class VertexHelper : System.IDisposable
    {
        private readonly List<Vector3> m_Positions = new List<Vector3>();
        private readonly List<int> m_Indices = new List<int>();

        public int currentVertCount => m_Positions.Count;
        public int currentIndexCount => m_Indices.Count;
        public void Clear() { m_Positions.Clear(); m_Indices.Clear(); }
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) => m_Positions.Add(position);
        public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }
        public void Dispose() => Clear();
    }
}
