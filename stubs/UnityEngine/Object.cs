// Stand-in for Unity's UnityEngine.Object: identity, name, Instantiate/Destroy and "destroyed equals null".
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        internal readonly int m_InstanceID = ++s_nextId;
        internal bool m_Destroyed;
        string m_Name = "";

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) => m_Name = value ?? "";

        public int GetInstanceID() => m_InstanceID;
        public override int GetHashCode() => m_InstanceID;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_Destroyed;
        public override string ToString() => $"{name} ({GetType().FullName})";

        static bool Alive(Object o) => !o.m_Destroyed;
        public static bool operator ==(Object x, Object y)
        {
            bool xn = (object)x == null, yn = (object)y == null;
            if (xn && yn) return true;
            if (yn) return !Alive(x);
            if (xn) return !Alive(y);
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => (object)exists != null && Alive(exists);

        // --- Instantiate ---
        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, false, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Clone(original, parent, false, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, position, rotation);

        // --- Destroy ---
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
            Engine.QueueDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        /// <summary>
        /// allowDestroyingAssets is ignored in this stub, unlike Unity, which refuses to destroy an
        /// asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (obj) Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) Engine.MoveToDontDestroy(go.transform.root.gameObject);
        }

        // --- Find ---
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => FindObjectsOfType(typeof(T), includeInactive).Cast<T>().ToArray();
        public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);
        public static Object FindObjectOfType(Type type, bool includeInactive) => FindObjectsOfType(type, includeInactive).FirstOrDefault();
        public static Object[] FindObjectsOfType(Type type) => FindObjectsOfType(type, false);
        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            var result = new List<Object>();
            foreach (var go in Engine.AllLiveGameObjects(includeInactive))
            {
                if (type.IsInstanceOfType(go)) result.Add(go);
                foreach (var c in go.m_Components)
                    if (type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabled)) result.Add(c);
            }
            return result.ToArray();
        }
    }
}

namespace UnityEngine
{
    /// <summary>Instantiate: copies objects, whole GameObject hierarchies included, with their serialized field values.</summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)JsonAssets.NewInstance(original.GetType());
                copy.name = original.name + "(Clone)";
                SerializedFields.CopyFields(original, copy, new Dictionary<object, object>(), 0);
                if (copy is ScriptableObject so) Engine.AwakeScriptable(so);
                return copy;
            }
            var map = new Dictionary<object, object>();
            GameObject root;
            root = CreateTree(srcGo, map);
            try
            {
                root.name = srcGo.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, false);
                if (position.HasValue) { root.transform.position = position.Value; root.transform.rotation = rotation.Value; }
                else if (worldStays && parent != null) { root.transform.position = srcGo.transform.position; root.transform.rotation = srcGo.transform.rotation; }
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component c && !(c is Transform)) SerializedFields.CopyFields(c, pair.Value, map, 0);
                    else if (pair.Key is RectTransform rt) SerializedFields.CopyFields(rt, pair.Value, map, 0);
            }
            finally { Engine.FinishBuilding(root); }
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CreateTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { m_Building = true, m_ActiveSelf = src.m_ActiveSelf, layer = src.layer, tag = src.tag };
            map[src] = go;
            if (src.m_Transform is RectTransform) go.AddComponent<RectTransform>();
            var t = go.m_Transform;
            t.m_LocalPosition = src.m_Transform.m_LocalPosition; t.m_LocalRotation = src.m_Transform.m_LocalRotation; t.m_LocalScale = src.m_Transform.m_LocalScale;
            map[src.m_Transform] = t;
            foreach (var c in src.m_Components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                go.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in src.m_Transform.m_Children)
            {
                var cgo = CreateTree(child.m_GameObject, map);
                cgo.m_Transform.SetParent(t, false);
            }
            return go;
        }
    }
}
