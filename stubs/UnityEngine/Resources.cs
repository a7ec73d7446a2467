// Stand-in for Unity's Resources: assets are the files under <build output>/Assets/Resources (JSON asset format).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static string Root => Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            var file = Path.Combine(Root, path);
            if (!File.Exists(file)) file = File.Exists(file + ".json") ? file + ".json" : JsonAssets.FindAssetFile(Path.GetDirectoryName(file), Path.GetFileName(path));
            return file == null ? null : JsonAssets.Adapt(JsonAssets.Load(file, systemTypeInstance), systemTypeInstance);
        }
        /// <summary>
        /// Finishes at once and frees nothing here.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.InvokeCompletion(); return op; }
        /// <summary>
        /// Empty here; Unity unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }
}
