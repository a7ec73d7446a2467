// Stand-in for Unity's Transform: parent/children hierarchy and position, rotation, scale (no rendering).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);

        static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        static Vector3 Add(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        static Vector3 Sub(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public Vector3 localPosition { get => m_LocalPosition; set { m_LocalPosition = value; hasChanged = true; } }
        public Quaternion localRotation { get => m_LocalRotation; set { m_LocalRotation = value; hasChanged = true; } }
        public Vector3 localScale { get => m_LocalScale; set { m_LocalScale = value; hasChanged = true; } }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public bool hasChanged { get; set; }

        public Vector3 position
        {
            get => m_Parent == null ? m_LocalPosition : Add(m_Parent.position, m_Parent.rotation * Mul(m_Parent.lossyScale, m_LocalPosition));
            set => localPosition = m_Parent == null ? value : Div(Quaternion.Inverse(m_Parent.rotation) * Sub(value, m_Parent.position), m_Parent.lossyScale);
        }
        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Mul(m_Parent.lossyScale, m_LocalScale);

        public void Translate(Vector3 translation) => position = Add(position, rotation * translation);
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
        public Vector3 TransformPoint(Vector3 p) => Add(position, rotation * Mul(lossyScale, p));
        public Vector3 InverseTransformPoint(Vector3 p) => Div(Quaternion.Inverse(rotation) * Sub(p, position), lossyScale);

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent) return;
            Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
            var go = m_GameObject;
            bool wasActive = go.activeInHierarchy;
            if (m_Parent != null) m_Parent.m_Children.Remove(this); else Engine.RemoveRoot(go);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this); else Engine.AddRoot(go);
            if (worldPositionStays) { position = pos; rotation = rot; localScale = m_Parent == null ? scale : Div(scale, m_Parent.lossyScale); }
            if (wasActive != go.activeInHierarchy) Engine.HierarchyActiveChanged(go, !wasActive);
        }
        public Transform root { get { var t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount => m_Children.Count;
        public int hierarchyCapacity { get; set; }
        public Transform GetChild(int index) => m_Children[index];
        /// <summary>
        /// A root always reports 0 here; Unity gives its index among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() => m_Parent != null ? m_Parent.m_Children.IndexOf(this) : 0;
        public void SetSiblingIndex(int index)
        {
            // Roots are never reordered here, while Unity reorders them within the scene.
            if (m_Parent == null) return;
            var list = m_Parent.m_Children;
            list.Remove(this);
            list.Insert(System.Math.Max(0, System.Math.Min(index, list.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>Finds a descendant by relative path "a/b/c" (inactive ones included).</summary>
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t.m_Children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();
    }
}
