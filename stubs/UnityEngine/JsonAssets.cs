// Stand-in for Unity's serialized asset data: reads the JSON asset format of DESIGN.md "Assets" and fills blank placeholders.
//
// ScriptableObject (or any Object type): {"$type": "<full type name>", <serialized fields>}
// GameObject: {"$type": "GameObject", "name": .., "active": true, "layer": 0, "tag": "..", "localPosition": [x, y, z],
//              "components": [{"$type": "<type>", "enabled": true, <fields>}], "children": [<GameObject>...]}
// A string for an Object-typed field is a path inside the asset ("Child/Sub", "." = root), for live (spawned) objects
// also a path from a live root ("UI/HudLayer"), or else the name of another asset (same folder first, then
// StreamingAssets, then all of Assets); a Sprite/Texture/... name that matches no asset gives a blank one of that name. A JSON object for a component-typed field fills the placeholder child made for it.
// Any other file (not .json, or asked for as TextAsset) loads as a TextAsset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonAssets
    {
        public const int PlaceholderDepth = 3;
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>(StringComparer.Ordinal);
        static readonly Dictionary<string, Dictionary<string, List<string>>> s_Index = new Dictionary<string, Dictionary<string, List<string>>>();

        sealed class Ctx { public string Folder; public GameObject Root; }

        /// <summary>Finds a type by full name (or a unique short name) across the loaded assemblies.</summary>
        public static Type FindType(string name)
        {
            if (name == null) return null;
            if (name == "GameObject") return typeof(GameObject);
            if (s_Types.TryGetValue(name, out var t)) return t;
            var asms = AppDomain.CurrentDomain.GetAssemblies();
            t = asms.Select(a => a.GetType(name, false)).FirstOrDefault(x => x != null);
            if (t == null)
            {
                var all = asms.Where(a => !a.IsDynamic).SelectMany(SafeTypes).Where(x => x.Name == name).ToList();
                if (all.Count == 1) t = all[0];
            }
            if (t == null) { Debug.LogError("JsonAssets: unknown type " + name); return null; }
            return s_Types[name] = t;
        }
        static Type[] SafeTypes(Assembly a) { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } }

        internal static object NewInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        // ------------------------------------------------------------------ loading
        /// <summary>Loads one asset file (cached by path): a JSON asset, or a TextAsset for any other file.</summary>
        public static Object Load(string file, Type type = null)
        {
            file = Path.GetFullPath(file);
            bool asText = type == typeof(TextAsset) || !file.EndsWith(".json", StringComparison.OrdinalIgnoreCase);
            var key = (asText ? "text:" : "") + file;
            if (s_Loaded.TryGetValue(key, out var cached) && cached) return cached;
            if (!File.Exists(file)) return null;
            var stem = Path.GetFileNameWithoutExtension(file);
            if (asText)
            {
                var bytes = File.ReadAllBytes(file);
                return s_Loaded[key] = new TextAsset(bytes) { name = stem };
            }
            using var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            var json = doc.RootElement;
            var typeName = json.TryGetProperty("$type", out var tn) ? tn.GetString() : null;
            var t = typeName != null ? FindType(typeName) : type;
            if (t == null) return null;
            var ctx = new Ctx { Folder = Path.GetDirectoryName(file) };
            if (t == typeof(GameObject))
            {
                return BuildTree(json, null, ctx, stem, key, true);
            }
            var obj = (Object)NewInstance(t);
            obj.name = stem;
            s_Loaded[key] = obj;
            ReadFields(obj, json, ctx, null);
            FillObject(obj, null, 0, 0);
            if (obj is ScriptableObject so) Engine.AwakeScriptable(so);
            return obj;
        }

        /// <summary>Sets serialized fields of target from a JSON object text, references resolved as in assets
        /// (names searched in assetFolder, StreamingAssets, Assets). For the host's scene objects.</summary>
        public static void Apply(object target, string json, string assetFolder = null)
        {
            using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            var owner = (target as Component)?.gameObject;
            ReadFields(target, doc.RootElement, new Ctx { Folder = assetFolder, Root = owner?.transform.root.gameObject }, owner);
            if (owner != null && !owner.m_Building) Engine.FinishBuilding(owner);
        }

        /// <summary>Builds the GameObject asset in the file as live objects (under parent, or as a root of the active scene).</summary>
        public static GameObject Spawn(string file, Transform parent = null)
        {
            file = Path.GetFullPath(file);
            using var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            return BuildTree(doc.RootElement, parent, new Ctx { Folder = Path.GetDirectoryName(file) }, Path.GetFileNameWithoutExtension(file), null, false);
        }

        static GameObject BuildTree(JsonElement json, Transform parent, Ctx ctx, string defaultName, string cacheKey, bool asset)
        {
            var pending = new List<(Component, JsonElement)>();
            var root = BuildGameObject(json, parent, pending, defaultName, asset);
            if (cacheKey != null) s_Loaded[cacheKey] = root;
            ctx.Root = root;
            try
            {
                foreach (var (c, cj) in pending) ReadFields(c, cj, ctx, c.gameObject);
                FillPlaceholders(root);
            }
            finally { Engine.FinishBuilding(root); }
            return root;
        }

        static GameObject BuildGameObject(JsonElement json, Transform parent, List<(Component, JsonElement)> pending, string defaultName, bool asset)
        {
            var go = new GameObject(json.TryGetProperty("name", out var n) ? n.GetString() : defaultName) { m_IsAsset = asset, m_Building = !asset };
            if (parent != null) go.transform.SetParent(parent, false);
            if (json.TryGetProperty("active", out var a) && a.ValueKind == JsonValueKind.False) go.m_ActiveSelf = false;
            if (json.TryGetProperty("layer", out var l)) go.layer = l.GetInt32();
            if (json.TryGetProperty("tag", out var tg)) go.tag = tg.GetString();
            if (json.TryGetProperty("localPosition", out var lp)) go.transform.localPosition = new Vector3(lp[0].GetSingle(), lp[1].GetSingle(), lp[2].GetSingle());
            var claimed = new HashSet<Component>();
            if (json.TryGetProperty("components", out var comps))
                foreach (var cj in comps.EnumerateArray())
                {
                    var t = FindType(cj.TryGetProperty("$type", out var ct) ? ct.GetString() : null);
                    if (t == null) continue;
                    var c = go.m_Components.FirstOrDefault(x => x.GetType() == t && !claimed.Contains(x)) ?? go.AddComponent(t);
                    if (c == null) continue;
                    if (c is Transform) c = go.transform;
                    claimed.Add(c);
                    pending.Add((c, cj));
                }
            if (json.TryGetProperty("children", out var children))
                foreach (var ch in children.EnumerateArray()) BuildGameObject(ch, go.transform, pending, "GameObject", asset);
            return go;
        }

        /// <summary>Loads an asset by name from a folder (searched recursively); null if there is none.</summary>
        internal static Object LoadFromFolder(string folder, string assetName, Type type)
        {
            var file = FindAssetFile(folder, assetName);
            return file == null ? null : Adapt(Load(file, type), type ?? typeof(Object));
        }

        internal static string FindAssetFile(string folder, string name)
        {
            if (folder == null || !Directory.Exists(folder) || string.IsNullOrEmpty(name)) return null;
            var direct = Path.Combine(folder, name);
            if (File.Exists(direct)) return direct;
            if (File.Exists(direct + ".json")) return direct + ".json";
            if (!s_Index.TryGetValue(folder, out var index))
            {
                index = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
                foreach (var f in Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories))
                {
                    foreach (var k in new[] { Path.GetFileName(f), Path.GetFileNameWithoutExtension(f), Path.GetRelativePath(folder, f).Replace('\\', '/') })
                    {
                        if (!index.TryGetValue(k, out var list)) index[k] = list = new List<string>();
                        list.Add(f);
                    }
                }
                s_Index[folder] = index;
            }
            var key = name.Replace('\\', '/');
            if (!index.TryGetValue(key, out var hits)) index.TryGetValue(Path.GetFileNameWithoutExtension(key), out hits);
            return hits?.OrderBy(h => h.EndsWith(".json", StringComparison.OrdinalIgnoreCase) ? 0 : 1).First();
        }

        internal static Object Adapt(Object asset, Type t)
        {
            if (asset == null || t.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject g && typeof(Component).IsAssignableFrom(t)) return g.GetComponent(t);
            if (asset is Component c && t == typeof(GameObject)) return c.gameObject;
            return null;
        }

        // ------------------------------------------------------------------ fields
        static void ReadFields(object target, JsonElement json, Ctx ctx, GameObject owner)
        {
            if (json.ValueKind != JsonValueKind.Object) return;
            var type = target.GetType();
            var fields = SerializedFields.Fields(type);
            foreach (var p in json.EnumerateObject())
            {
                if (p.Name.StartsWith("$")) continue;
                try
                {
                    var f = fields.FirstOrDefault(x => x.Name == p.Name);
                    if (f != null) { f.SetValue(target, ReadValue(p.Value, f.FieldType, ctx, owner, p.Name)); continue; }
                    // Public writable properties are set here as well, unlike Unity's JsonUtility,
                    // which fills only serialized fields and ignores properties, so a JSON key
                    // that matches only a property changes the object in this stub but not in
                    // Unity.
                    var prop = type.GetProperty(p.Name, BindingFlags.Public | BindingFlags.Instance);
                    if (prop != null && prop.CanWrite && prop.GetIndexParameters().Length == 0) { prop.SetValue(target, ReadValue(p.Value, prop.PropertyType, ctx, owner, p.Name)); continue; }
                    if (p.Name == "name" && target is Object o) { o.name = p.Value.GetString(); continue; }
                    // A key that matches no field or property logs a warning here, while Unity's
                    // JsonUtility skips unknown keys without any message; GameObject targets and
                    // the "enabled" key are exempt from the warning.
                    if (!(target is GameObject) && !(p.Name == "enabled")) Debug.LogWarning($"JsonAssets: {type.Name} has no serialized field '{p.Name}'");
                }
                catch (Exception e) { Debug.LogError($"JsonAssets: cannot set {type.Name}.{p.Name}: {e.GetBaseException().Message}"); }
            }
            if (target is ISerializationCallbackReceiver r) r.OnAfterDeserialize();
        }

        static object ReadValue(JsonElement v, Type t, Ctx ctx, GameObject owner, string fieldName)
        {
            var nt = Nullable.GetUnderlyingType(t);
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType && nt == null ? Activator.CreateInstance(t) : null;
            if (nt != null) t = nt;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.String ? bool.Parse(v.GetString()) : v.GetBoolean();
            if (t.IsPrimitive && t != typeof(float) && t != typeof(double) && v.ValueKind == JsonValueKind.Number && v.TryGetInt64(out var l))
                return Convert.ChangeType(l, t, CultureInfo.InvariantCulture);
            if (t.IsPrimitive || t == typeof(decimal))
                return Convert.ChangeType(v.ValueKind == JsonValueKind.String ? double.Parse(v.GetString(), CultureInfo.InvariantCulture) : v.GetDouble(), t, CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(t)) return ReadReference(v, t, ctx, owner, fieldName);
            if (t.IsArray)
            {
                var et = t.GetElementType();
                var items = v.EnumerateArray().ToList();
                var arr = Array.CreateInstance(et, items.Count);
                for (int i = 0; i < items.Count; i++) arr.SetValue(ReadValue(items[i], et, ctx, owner, $"{fieldName}[{i}]"), i);
                return arr;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(t);
                int i = 0;
                foreach (var item in v.EnumerateArray()) list.Add(ReadValue(item, et, ctx, owner, $"{fieldName}[{i++}]"));
                return list;
            }
            // A [SerializeReference] value names its own class.
            if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("$type", out var rt) && FindType(rt.GetString()) is Type st && t.IsAssignableFrom(st)) t = st;
            var obj = NewInstance(t);
            if (v.ValueKind == JsonValueKind.Array && t.IsValueType)
            {
                var fs = t.GetFields(BindingFlags.Public | BindingFlags.Instance);
                int i = 0;
                foreach (var item in v.EnumerateArray()) if (i < fs.Length) { fs[i].SetValue(obj, ReadValue(item, fs[i].FieldType, ctx, owner, fs[i].Name)); i++; }
                return obj;
            }
            ReadFields(obj, v, ctx, owner);
            return obj;
        }

        static Object ReadReference(JsonElement v, Type t, Ctx ctx, GameObject owner, string fieldName)
        {
            if (v.ValueKind == JsonValueKind.String)
            {
                var s = v.GetString();
                if (ctx?.Root != null)
                {
                    var path = s.StartsWith(ctx.Root.name + "/") ? s.Substring(ctx.Root.name.Length + 1) : s;
                    var go = path == "." || path == "" || path == ctx.Root.name ? ctx.Root : ctx.Root.transform.Find(path)?.gameObject;
                    if (go != null)
                    {
                        var r = Adapt(go, t);
                        if (r == null) Debug.LogWarning($"JsonAssets: '{s}' has no {t.Name} for field {fieldName}");
                        return r;
                    }
                }
                if (ctx?.Root != null && !ctx.Root.m_IsAsset && Engine.FindByPath(s, true) is GameObject live && Adapt(live, t) is Object hit) return hit;
                var asset = FindNamed(s, t, ctx?.Folder);
                if (asset != null) return asset;
                if (!typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject)) return Blank(t, s);
                Debug.LogWarning($"JsonAssets: reference '{s}' for field {fieldName} ({t.Name}) not found");
                return null;
            }
            if (v.ValueKind != JsonValueKind.Object) return null;
            var typeName = v.TryGetProperty("$type", out var tn) ? tn.GetString() : null;
            if (typeName == "GameObject" || typeName == null && (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)))
            {
                GameObject go;
                if (typeName == "GameObject")
                {
                    var pending = new List<(Component, JsonElement)>();
                    go = BuildGameObject(v, owner?.transform, pending, fieldName, owner == null || owner.m_IsAsset);
                    foreach (var (c, cj) in pending) ReadFields(c, cj, ctx, c.gameObject);
                    FillPlaceholders(go);
                    return Adapt(go, t);
                }
                var made = Placeholder(t, fieldName, owner, 0, false);
                var madeGo = (made as Component)?.gameObject ?? made as GameObject;
                if (made != null) { ReadFields(made, v, ctx, madeGo); foreach (var x in madeGo.m_Components.ToArray()) FillObject(x, madeGo, 1, 0); }
                return made;
            }
            var ot = typeName != null ? FindType(typeName) : Concrete(t);
            if (ot == null) return null;
            var obj = (Object)NewInstance(ot);
            obj.name = fieldName;
            ReadFields(obj, v, ctx, null);
            FillObject(obj, null, 1, 0);
            if (obj is ScriptableObject so) Engine.AwakeScriptable(so);
            return obj;
        }

        static readonly string[] s_SearchRoots = { Application.streamingAssetsPath, Path.Combine(AppContext.BaseDirectory, "Assets") };
        static Object FindNamed(string name, Type t, string folder)
        {
            foreach (var root in new[] { folder }.Concat(s_SearchRoots))
            {
                var r = LoadFromFolder(root, name, t);
                if (r != null) return r;
            }
            return null;
        }

        // ------------------------------------------------------------------ placeholders
        /// <summary>Gives every unset Object-typed serialized field of the game's components under root a blank one.</summary>
        public static void FillPlaceholders(GameObject root)
        {
            try
            {
                foreach (var go in root.GetComponentsInChildren<Transform>(true).Select(x => x.gameObject).ToList())
                    foreach (var c in go.m_Components.ToArray()) FillObject(c, go, 0, 0);
            }
            finally { if (!root.m_Building) Engine.FinishBuilding(root); }
        }

        static void FillObject(object target, GameObject owner, int depth, int plainDepth)
        {
            if (plainDepth > 5) return;
            foreach (var f in SerializedFields.Fields(target.GetType()))
            {
                if (f.DeclaringType.Assembly == SerializedFields.StubAssembly) continue;
                var ft = f.FieldType;
                var val = f.GetValue(target);
                if (typeof(Object).IsAssignableFrom(ft))
                {
                    if ((object)val == null) { var p = Placeholder(ft, f.Name, owner, depth); if (p != null) f.SetValue(target, p); }
                }
                else if (val is IList list && (ft.IsArray || ft.IsGenericType))
                {
                    var et = ft.IsArray ? ft.GetElementType() : ft.GetGenericArguments()[0];
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (typeof(Object).IsAssignableFrom(et)) { if (list[i] == null) list[i] = Placeholder(et, $"{f.Name}[{i}]", owner, depth); }
                        else if (!et.IsValueType && et != typeof(string) && SerializedFields.IsSerializable(et))
                        {
                            if (list[i] == null) list[i] = NewInstance(et);
                            FillObject(list[i], owner, depth, plainDepth + 1);
                        }
                    }
                }
                else if (!ft.IsValueType && ft != typeof(string) && !ft.IsArray && !(ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    if (val == null) { val = NewInstance(ft); f.SetValue(target, val); }
                    FillObject(val, owner, depth, plainDepth + 1);
                }
                else if (val == null && (ft.IsArray || ft.IsGenericType))
                    f.SetValue(target, ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft));
            }
        }

        static Object Placeholder(Type t, string name, GameObject owner, int depth, bool fill = true)
        {
            bool isGo = t == typeof(GameObject), isComp = typeof(Component).IsAssignableFrom(t);
            if ((isGo || isComp || typeof(ScriptableObject).IsAssignableFrom(t)) && depth >= PlaceholderDepth) return null;
            if (isGo || isComp)
            {
                var ct = isGo ? null : Concrete(t);
                if (isComp && ct == null) return null;
                var go = new GameObject(name) { m_IsAsset = owner == null || owner.m_IsAsset, m_Building = owner != null && !owner.m_IsAsset };
                if (owner != null)
                {
                    go.transform.SetParent(owner.transform, false);
                    if (owner.transform is RectTransform) go.AddComponent<RectTransform>();
                }
                if (isGo) return go;
                var c = ct == typeof(Transform) ? go.transform : go.AddComponent(ct);
                if (fill) foreach (var x in go.m_Components.ToArray()) FillObject(x, go, depth + 1, 0);
                return c;
            }
            return Blank(t, name, depth);
        }

        /// <summary>Art types (Sprite, Texture, Material, AudioClip, fonts, ...): everything but objects, scripts' data and text.</summary>
        internal static bool IsArt(Type t) => t != null && typeof(Object).IsAssignableFrom(t) && t != typeof(Object) && !typeof(GameObject).IsAssignableFrom(t)
            && !typeof(Component).IsAssignableFrom(t) && !typeof(TextAsset).IsAssignableFrom(t) && !typeof(AssetBundleManifest).IsAssignableFrom(t)
            && !typeof(AssetBundle).IsAssignableFrom(t) && (!typeof(ScriptableObject).IsAssignableFrom(t) || t.Assembly == SerializedFields.StubAssembly);

        internal static Object Blank(Type t, string name, int depth = 0)
        {
            var ct = Concrete(t);
            if (ct == null) return null;
            Object obj;
            try { obj = (Object)NewInstance(ct); } catch (Exception) { return null; }
            obj.name = name;
            if (obj is ScriptableObject so)
            {
                FillObject(so, null, depth + 1, 0);
                Engine.AwakeScriptable(so);
            }
            return obj;
        }

        static readonly Dictionary<Type, Type> s_Concrete = new Dictionary<Type, Type>();
        static Type Concrete(Type t)
        {
            if (!t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters) return t;
            if (s_Concrete.TryGetValue(t, out var c)) return c;
            var subs = SafeTypes(t.Assembly).Where(x => t.IsAssignableFrom(x) && !x.IsAbstract && !x.ContainsGenericParameters).OrderBy(x => x.Name).ToList();
            c = subs.Count == 1 ? subs[0] : t.Assembly == SerializedFields.StubAssembly ? subs.FirstOrDefault(x => x.Name.EndsWith("UGUI")) ?? subs.FirstOrDefault() : null;
            return s_Concrete[t] = c;
        }

        // ------------------------------------------------------------------ JsonUtility
        internal static object FromJson(string json, Type type)
        {
            using var doc = JsonDocument.Parse(json);
            // Any type is created and filled here, including MonoBehaviour and ScriptableObject
            // types, whereas Unity's JsonUtility.FromJson throws for those and requires
            // FromJsonOverwrite on an existing instance.
            var target = NewInstance(type);
            ReadFields(target, doc.RootElement, null, null);
            return target;
        }
    }

    /// <summary>Unity's field serialization rule, shared by Instantiate, the asset reader and JsonUtility.</summary>
    internal static class SerializedFields
    {
        internal static readonly Assembly StubAssembly = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Public or [SerializeField] instance fields of serializable types (engine stand-in types: all their fields).</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var r)) return r;
            var chain = new List<Type>();
            for (var x = type; x != null && x != typeof(object) && x != typeof(Object) && x != typeof(Component) && x != typeof(Behaviour)
                                && x != typeof(MonoBehaviour) && x != typeof(ScriptableObject) && x != typeof(Transform); x = x.BaseType) chain.Insert(0, x);
            var list = new List<FieldInfo>();
            foreach (var x in chain)
                foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                    bool stub = x.Assembly == StubAssembly && typeof(Object).IsAssignableFrom(x);
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true) || stub)) continue;
                    if (!IsSerializable(f.FieldType) && !f.IsDefined(typeof(SerializeReference), true)) continue;
                    list.Add(f);
                }
            return s_Fields[type] = list.ToArray();
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsInterface) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && !IsCollection(t.GetElementType()) && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) { var e = t.GetGenericArguments()[0]; return !IsCollection(e) && IsSerializable(e); }
            if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
            if (t.IsAbstract || (t.Namespace ?? "").StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }
        static bool IsCollection(Type t) => t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            (src as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (var f in Fields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
            (dst as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    {
                        var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                        for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                        return copy;
                    }
                case IList list when v.GetType().IsGenericType:
                    {
                        var copy = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var x in list) copy.Add(CopyValue(x, map, depth));
                        return copy;
                    }
            }
            var t = v.GetType();
            if (t.IsValueType || depth > 10) return t.IsValueType ? v : null;
            var n = JsonAssets.NewInstance(t);
            CopyFields(v, n, map, depth + 1);
            return n;
        }
    }
}
