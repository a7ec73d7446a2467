// Stand-in for Unity's 2D physics (Collider2D family, Physics2D, RaycastHit2D, LayerMask): colliders keep their shape settings; there is no physics world, so ray casts hit nothing.
namespace UnityEngine
{
    public struct LayerMask
    {
        [SerializeField] private int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        private static readonly string[] s_Builtin = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        // Unity's built-in layers; user layers are not defined here.
        public static int NameToLayer(string layerName) => System.Array.IndexOf(s_Builtin, layerName);
        public static string LayerToName(int layer) => layer >= 0 && layer < s_Builtin.Length ? s_Builtin[layer] ?? "" : "";
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] private Vector2 m_Offset;
        [SerializeField] private bool m_IsTrigger;

        public Vector2 offset { get => m_Offset; set => m_Offset = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
    }

    public enum CapsuleDirection2D { Vertical = 0, Horizontal = 1 }

    public sealed class CapsuleCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = new Vector2(0.5f, 1f);
        [SerializeField] private CapsuleDirection2D m_Direction;
        public Vector2 size { get => m_Size; set => m_Size = value; }
        public CapsuleDirection2D direction { get => m_Direction; set => m_Direction = value; }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        [SerializeField] private Vector2[] m_Points = new Vector2[0];
        public Vector2[] points { get => m_Points; set => m_Points = value ?? new Vector2[0]; }
        /// <summary>
        /// pathCount is always 1 and setting it is ignored, and GetPath and SetPath ignore index,
        /// so every path shares one point array; Unity keeps a separate point list for each path.
        /// </summary>
        public int pathCount { get => 1; set { } }
        public Vector2[] GetPath(int index) => m_Points;
        public void SetPath(int index, Vector2[] points) => m_Points = points ?? new Vector2[0];
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics2D
    {
        public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = -5) => new RaycastHit2D[0];
    }
}
