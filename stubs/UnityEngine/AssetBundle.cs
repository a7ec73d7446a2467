// Stand-in for Unity's AssetBundle: a bundle is a folder (under StreamingAssets) with one JSON file per asset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        string m_Folder;
        readonly List<Object> m_LoadedAssets = new List<Object>();
        static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();

        /// <summary>Opens the bundle folder at path; null (with an error) if there is none.</summary>
        public static AssetBundle LoadFromFile(string path) => LoadFromFile(path, 0, 0);
        /// <summary>
        /// The crc and offset arguments are ignored here, and path names a folder rather than an
        /// archive file, while Unity checks the CRC and reads the archive starting at that offset.
        /// </summary>
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
        {
            if (path != null && path.StartsWith("file://")) path = new Uri(path).LocalPath;
            if (path == null || !Directory.Exists(path)) { Debug.LogError($"Unable to open archive file: {path}"); return null; }
            var full = Path.GetFullPath(path);
            // Opening a folder that is already loaded returns that same bundle here, while Unity
            // logs an error and returns null when a bundle with the same content is already
            // loaded.
            var open = s_Loaded.FirstOrDefault(b => b && b.m_Folder == full);
            if (open) return open;
            var bundle = new AssetBundle { m_Folder = full, name = Path.GetFileName(full.TrimEnd('/', '\\')) };
            s_Loaded.Add(bundle);
            return bundle;
        }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => LoadFromFileAsync(path, 0, 0);
        /// <summary>
        /// The request is already complete when it is returned because the load runs synchronously
        /// in this stub, while Unity loads the bundle in the background and completes the request
        /// later.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc, ulong offset)
        {
            var req = new AssetBundleCreateRequest { assetBundle = LoadFromFile(path, crc, offset) };
            req.InvokeCompletion();
            return req;
        }
        public static AssetBundle[] GetAllLoadedAssetBundles() => s_Loaded.Where(b => b).ToArray();

        public bool isStreamedSceneAssetBundle => false;
        public bool Contains(string name) => JsonAssets.FindAssetFile(m_Folder, name) != null;
        public string[] GetAllAssetNames() => Directory.EnumerateFiles(m_Folder, "*", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(m_Folder, f).Replace('\\', '/').ToLowerInvariant()).ToArray();

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        public Object LoadAsset(string name, Type type)
        {
            var asset = JsonAssets.LoadFromFolder(m_Folder, name, type);
            if (asset == null && JsonAssets.IsArt(type))
            {
                // Art is never written: a missing sprite, texture, material, clip or font is a blank one of that name.
                asset = m_LoadedAssets.FirstOrDefault(a => a && type.IsInstanceOfType(a) && a.name == name) ?? JsonAssets.Blank(type, name);
            }
            if (asset != null && !m_LoadedAssets.Contains(asset)) m_LoadedAssets.Add(asset);
            return asset;
        }
        public AssetBundleRequest LoadAssetAsync(string name) => LoadAssetAsync(name, typeof(Object));
        public AssetBundleRequest LoadAssetAsync<T>(string name) => LoadAssetAsync(name, typeof(T));
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var req = new AssetBundleRequest { asset = LoadAsset(name, type) };
            req.InvokeCompletion();
            return req;
        }
        public Object[] LoadAllAssets() => GetAllAssetNames().Select(n => LoadAsset(n)).Where(a => a != null).ToArray();

        /// <summary>Closes the bundle; with true every object loaded from it is destroyed as well.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var a in m_LoadedAssets) if (a) Engine.DestroyNow(a);
            m_LoadedAssets.Clear();
            s_Loaded.Remove(this);
            m_Destroyed = true;
        }
        public static void UnloadAllAssetBundles(bool unloadAllObjects) { foreach (var b in s_Loaded.ToArray()) b.Unload(unloadAllObjects); }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
        public Object[] allAssets => asset != null ? new[] { asset } : new Object[0];
    }

    /// <summary>The manifest asset of the manifest bundle: JSON {"$type": "UnityEngine.AssetBundleManifest", "bundles": [{"name": .., "dependencies": [..]}]}.</summary>
    public class AssetBundleManifest : Object
    {
        [Serializable]
        public class Entry
        {
            public string name;
            public string[] dependencies = new string[0];
        }
        [SerializeField] List<Entry> bundles = new List<Entry>();

        Entry Find(string name) => bundles.FirstOrDefault(b => string.Equals(b.name, name, StringComparison.OrdinalIgnoreCase));
        public string[] GetAllAssetBundles() => bundles.Select(b => b.name).ToArray();
        public string[] GetDirectDependencies(string assetBundleName) => Find(assetBundleName)?.dependencies ?? new string[0];
        public string[] GetAllDependencies(string assetBundleName)
        {
            var result = new List<string>();
            var todo = new Stack<string>(GetDirectDependencies(assetBundleName));
            while (todo.Count > 0)
            {
                var d = todo.Pop();
                if (d == assetBundleName || result.Contains(d)) continue;
                result.Add(d);
                foreach (var x in GetDirectDependencies(d)) todo.Push(x);
            }
            return result.ToArray();
        }
    }
}
