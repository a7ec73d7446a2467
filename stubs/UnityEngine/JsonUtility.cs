// Stand-in for Unity's JsonUtility: public and [SerializeField] fields (Unity's rule) to and from JSON.
using System;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type) => string.IsNullOrEmpty(json) ? null : JsonAssets.FromJson(json, type);
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonAssets.FromJson(json, objectToOverwrite.GetType(), objectToOverwrite);
        public static string ToJson(object obj) => JsonAssets.ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) => JsonAssets.ToJson(obj, prettyPrint);
    }
}
