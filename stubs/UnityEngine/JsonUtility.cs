// Stand-in for Unity's JsonUtility: public and [SerializeField] fields (Unity's rule) to and from JSON.
using System;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type) => string.IsNullOrEmpty(json) ? null : JsonAssets.FromJson(json, type);
    }
}
