// Stand-in for Unity's player loop and native object bookkeeping, plus the host API and the input stand-in.
//
// Host API (static class UnityEngine.Engine):
//   Engine.RegisterScene(string name, Action createRootObjects)  register a scene; the action creates its root objects
//                                  (SceneManager.LoadScene(name) runs it, then fills placeholders, then Awake/OnEnable).
//   Engine.Run(TextReader input)   run the player loop; between frames execute the input's lines (below); returns on
//                                  `quit`, Application.Quit() or end of input.
//   Engine.Step(float seconds)     run the loop for that many simulated seconds.
//   Engine.RunUntil(Func<bool> cond, float timeoutSeconds)  run frames until cond() (true) or the timeout (false).
//   Engine.Execute(string line)    run one command line as if read from input; returns its output (also printed).
//   Engine.ConsoleHandler          Action<string> set by the debug-console stand-in; `console <line>` calls it.
//   Engine.Reset()                 destroy every object, clear scenes' state, timers, coroutines; time restarts.
//   Engine.FrameTime (1/60 s simulated per frame), Engine.FrameSleepMs (real sleep per frame, default 2),
//   Engine.RealTime (default true: simulated time never runs ahead of the wall clock, as the game's timers use
//                                  DateTime.UtcNow; false: run as fast as the frames go).
//   Engine.FindActive(path), Engine.Dump(path), Engine.Click(path), Engine.Hold(path, s), Engine.Drag(path, dx, dy) helpers.
// Assets (JsonAssets.cs): JsonAssets.Load(file[, type]) reads one asset file (cached); JsonAssets.Spawn(file[, parent])
//   builds a GameObject asset file as live objects; JsonAssets.Apply(target, json[, folder]) sets serialized (also private)
//   fields from JSON, references by asset name; JsonAssets.FillPlaceholders(root). Scene objects made by the scene action
//   get placeholders before Awake.
// Commands: click <path> | hold <path> <seconds> | drag <path> <dx> <dy> | type <path> <text or slider value> | console <command line> | wait <seconds> | dump [path] | quit
//   `drag` presses the object and moves the finger by dx, dy screen pixels over a few frames (drag handlers), then lifts it.
//   `type` is the keyboard: it replaces the text of the input field at the path key by key, then ends the edit.
//   <path> is the hierarchy path of an active object from its root, e.g. UI/HudLayer/HudTopPanel(Clone)/Button.
//   A part "name#k" picks the k-th (from 1) active child of that name, e.g. .../scroller/BuildingCell(Clone)#2/clickArea.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        // ------------------------------------------------------------------ host API
        public static Action<string> ConsoleHandler;
        public static float FrameTime = 1f / 60f;
        public static int FrameSleepMs = 2;
        public static bool RealTime = true;

        public static void RegisterScene(string name, Action createRootObjects)
        {
            Init();
            var i = s_SceneNames.IndexOf(name);
            if (i < 0) { s_SceneNames.Add(name); s_SceneActions.Add(createRootObjects); }
            else s_SceneActions[i] = createRootObjects;
        }

        public static void Run(TextReader input)
        {
            Init();
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string l;
                try { while ((l = input.ReadLine()) != null) lines.Add(l); } catch (Exception) { }
                lines.CompleteAdding();
            }) { IsBackground = true, Name = "input" };
            reader.Start();
            while (!s_Quit)
            {
                Frame();
                if (lines.TryTake(out var line))
                {
                    if (line.Trim().Length > 0) Execute(line);
                }
                else if (lines.IsCompleted) break;
            }
            Quit();
        }

        public static void Step(float seconds)
        {
            Init();
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4));
            for (int i = 0; i < frames && !s_Quit; i++) Frame();
        }

        public static bool RunUntil(Func<bool> cond, float timeoutSeconds)
        {
            Init();
            float end = s_UnscaledTime + timeoutSeconds;
            while (true)
            {
                if (cond()) return true;
                if (s_UnscaledTime >= end || s_Quit) return false;
                Frame();
            }
        }

        public static string Execute(string commandLine)
        {
            Init();
            var line = commandLine.Trim();
            int sp = line.IndexOf(' ');
            string cmd = sp < 0 ? line : line.Substring(0, sp), arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            string output;
            try
            {
                switch (cmd)
                {
                    case "click": output = Click(arg); break;
                    case "hold":
                        {
                            int k = arg.LastIndexOf(' ');
                            if (k < 0 || !float.TryParse(arg.Substring(k + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out var secs)) { output = "usage: hold <path> <seconds>"; break; }
                            output = Hold(arg.Substring(0, k).Trim(), secs);
                            break;
                        }
                    case "drag":
                        {
                            var a = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                            if (a.Length < 3 || !float.TryParse(a[a.Length - 2], NumberStyles.Float, CultureInfo.InvariantCulture, out var dx)
                                || !float.TryParse(a[a.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out var dy)) { output = "usage: drag <path> <dx> <dy>"; break; }
                            output = Drag(string.Join(" ", a, 0, a.Length - 2), dx, dy);
                            break;
                        }
                    case "console":
                        if (ConsoleHandler == null) output = "no console handler";
                        else { ConsoleHandler(arg); output = ""; }
                        break;
                    case "wait":
                        Step(float.Parse(arg.Length == 0 ? "1" : arg, CultureInfo.InvariantCulture)); output = ""; break;
                    case "dump": output = Dump(arg.Length == 0 ? null : arg); break;
                    case "type":
                        {
                            int k = arg.IndexOf(' ');
                            string at = k < 0 ? arg : arg.Substring(0, k);
                            var field = FindActive(at)?.GetComponent<TMPro.TMP_InputField>();
                            // A slider is dragged to the typed value.
                            if (field == null && FindActive(at)?.GetComponent<UnityEngine.UI.Slider>() is UnityEngine.UI.Slider slider && slider.IsInteractable()
                                && float.TryParse(k < 0 ? "" : arg.Substring(k + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out var sliderValue))
                            { slider.value = sliderValue; output = "slid " + at + " to " + slider.value.ToString(CultureInfo.InvariantCulture); break; }
                            if (field == null || !field.IsInteractable()) { output = "no input field at " + at; break; }
                            field.Type(k < 0 ? "" : arg.Substring(k + 1));
                            ProcessDestroys();
                            output = "typed into " + at;
                            break;
                        }
                    case "quit": Application.Quit(); output = ""; break;
                    default: output = "unknown command: " + cmd + " (click, hold, drag, type, console, wait, dump, quit)"; break;
                }
            }
            catch (Exception e) { output = "error: " + e.Message; Debug.LogException(e); }
            if (output.Length > 0) Console.Out.WriteLine(output);
            Console.Out.Flush();
            return output;
        }

        /// <summary>Taps the active object at the path: pointer down, up and click through the EventSystem handlers.</summary>
        public static string Click(string path)
        {
            var go = FindActive(path);
            if (go == null) return "not found: " + path;
            var data = Press(go);
            bool handled = data.pointerPress != null;
            Release(go, data, true);
            ProcessDestroys();
            return handled ? "clicked " + path : "no pointer handler at " + path;
        }

        /// <summary>Presses the object at the path, runs the loop that long, then releases it without a click.</summary>
        public static string Hold(string path, float seconds)
        {
            var go = FindActive(path);
            if (go == null) return "not found: " + path;
            var data = Press(go);
            Step(seconds);
            Release(go, data, false);
            ProcessDestroys();
            return "held " + path;
        }

        /// <summary>Presses the object at the path, drags the pointer by (dx, dy) screen pixels in ten frames, then releases it.</summary>
        public static string Drag(string path, float dx, float dy)
        {
            var go = FindActive(path);
            if (go == null) return "not found: " + path;
            var data = Press(go);
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
            if (data.pointerDrag == null) { Release(go, data, false); return "no drag handler at " + path; }
            data.dragging = true;
            // Unlike Unity's input module, no initialize-potential-drag event is sent on the
            // press, and no drop event is sent on release.
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
            var start = data.position;
            for (int i = 1; i <= 10; i++)
            {
                Step(FrameTime);
                var next = start + new Vector2(dx, dy) * (i / 10f);
                data.delta = next - data.position;
                data.position = next;
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
            }
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            data.dragging = false; data.pointerDrag = null;
            Release(go, data, false);
            ProcessDestroys();
            return "dragged " + path;
        }

        static PointerEventData Press(GameObject go)
        {
            var data = new PointerEventData(EventSystem.current)
            {
                button = PointerEventData.InputButton.Left, clickCount = 1, clickTime = Time.unscaledTime,
                eligibleForClick = true, pointerEnter = go, pointerCurrentRaycast = new RaycastResult { gameObject = go },
                pointerPressRaycast = new RaycastResult { gameObject = go },
            };
            data.position = data.pressPosition = ScreenPoint(go);
            var pressed = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            data.pointerPress = pressed ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            data.rawPointerPress = go;
            return data;
        }

        static void Release(GameObject go, PointerEventData data, bool click)
        {
            data.eligibleForClick = click;
            if (data.pointerPress != null) ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            // The click goes to the nearest click handler even when another object took the
            // pointer down. Unity's input module clicks only when that handler is the one that was
            // pressed. No pointer-enter or pointer-exit events are sent either, though
            // pointerEnter is set.
            if (click && clickHandler != null && go.activeInHierarchy) ExecuteEvents.Execute(clickHandler, data, ExecuteEvents.pointerClickHandler);
            data.pointerPress = null; data.rawPointerPress = null;
        }

        static Vector2 ScreenPoint(GameObject go)
        {
            var p = go.transform.position;
            var cam = Camera.main;
            if (cam != null && !(go.transform is RectTransform)) { try { var s = cam.WorldToScreenPoint(p); return new Vector2(s.x, s.y); } catch (Exception) { } }
            return new Vector2(p.x, p.y);
        }

        /// <summary>The active object at a path from a root ("A/B/C"); the first active match wins.</summary>
        public static GameObject FindActive(string path) => FindByPath(path, true);

        /// <summary>The active hierarchy (of the object at path, or of all roots), one line per GameObject.</summary>
        public static string Dump(string path = null)
        {
            var sb = new StringBuilder();
            if (path != null)
            {
                var go = FindActive(path);
                if (go == null) return "not found: " + path;
                DumpObject(go, 0, sb);
            }
            else
            {
                foreach (var sceneHandle in new[] { s_ActiveScene, DontDestroyHandle })
                    foreach (var root in s_Roots.Where(r => r.m_Scene == sceneHandle && !r.m_IsAsset && r.m_ActiveSelf))
                        DumpObject(root, 0, sb);
            }
            return sb.ToString().TrimEnd('\n');
        }

        static void DumpObject(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.m_ActiveSelf) return;
            sb.Append(' ', depth * 2).Append(go.name);
            var comps = go.m_Components.Where(c => !(c is Transform)).ToList();
            if (comps.Count > 0) sb.Append(" [").Append(string.Join(", ", comps.Select(c => c.GetType().Name + (c is Behaviour b && !b.enabled ? "(off)" : "")))).Append(']');
            foreach (var c in comps)
            {
                var t = c.GetType();
                if (t.GetProperty("text", BindingFlags.Public | BindingFlags.Instance) is PropertyInfo tp && tp.PropertyType == typeof(string) && tp.GetIndexParameters().Length == 0)
                {
                    var text = SafeGet(tp, c) as string;
                    if (text != null) sb.Append(" text=\"").Append(text.Replace("\n", "\\n")).Append('"');
                }
                if (t.GetProperty("sprite", BindingFlags.Public | BindingFlags.Instance) is PropertyInfo sp && typeof(Object).IsAssignableFrom(sp.PropertyType))
                {
                    var s = SafeGet(sp, c) as Object;
                    if (s) sb.Append(" sprite=").Append(s.name);
                }
                if (t.GetProperty("interactable", BindingFlags.Public | BindingFlags.Instance) is PropertyInfo ip && ip.PropertyType == typeof(bool))
                    sb.Append(" interactable=").Append((bool)(SafeGet(ip, c) ?? false) ? "true" : "false");
            }
            sb.Append('\n');
            foreach (var child in go.m_Transform.m_Children.ToArray()) DumpObject(child.m_GameObject, depth + 1, sb);
        }

        static object SafeGet(PropertyInfo p, object o) { try { return p.GetValue(o); } catch (Exception) { return null; } }

        public static void Reset()
        {
            Init();
            foreach (var r in s_Roots.ToArray()) if (!r.m_IsAsset) DestroyNow(r);
            s_Roots.RemoveAll(r => !r.m_IsAsset);
            s_Live.Clear(); s_StartQueue.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_Destroys.Clear();
            s_PendingScene = null; s_ActiveScene = 0; s_Quit = s_QuitDone = false;
            s_Time = s_UnscaledTime = 0f; s_Frame = 0;
            s_Clock.Restart();
            while (s_Context.TryRun()) { }
            PlayerPrefs.Reload();
        }

        // ------------------------------------------------------------------ state
        internal static int s_Deferring;       // >0 while a scene is built (Awake waits until it is done)
        static bool s_Inited, s_Quit;
        static Thread s_LoopThread;
        static readonly LoopContext s_Context = new LoopContext();
        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Live = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly List<(Object obj, float time)> s_Destroys = new List<(Object, float)>();
        internal static float s_Time, s_UnscaledTime, s_DeltaTime;
        internal static int s_Frame;
        static readonly System.Diagnostics.Stopwatch s_Clock = System.Diagnostics.Stopwatch.StartNew();

        class Invocation { public MonoBehaviour owner; public string method; public float time, repeat; }

        static void Init()
        {
            s_LoopThread = Thread.CurrentThread;   // the loop runs on whichever thread drives it
            SynchronizationContext.SetSynchronizationContext(s_Context);
            if (s_Inited) return;
            s_Inited = true;
            s_Clock.Restart();
        }

        internal static bool IsLoopThread => s_LoopThread == null || Thread.CurrentThread == s_LoopThread;
        /// <summary>Runs the action on the loop thread (now if this is it, else with the next frame).</summary>
        internal static void OnLoop(Action a) { if (IsLoopThread) a(); else s_Context.Post(_ => a(), null); }

        /// <summary>Runs async continuations posted from any thread on the loop thread.</summary>
        sealed class LoopContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> m_Queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => m_Queue.Enqueue((d, state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsLoopThread) { d(state); return; }
                using (var done = new ManualResetEventSlim())
                {
                    Post(s => { try { d(s); } finally { done.Set(); } }, state);
                    done.Wait();
                }
            }
            public override SynchronizationContext CreateCopy() => this;
            public bool TryRun()
            {
                if (!m_Queue.TryDequeue(out var item)) return false;
                try { item.Item1(item.Item2); } catch (Exception e) { Debug.LogException(e); }
                return true;
            }
            public void RunAll() { int n = m_Queue.Count; for (int i = 0; i < n && TryRun(); i++) { } }
        }

        // ------------------------------------------------------------------ the frame
        static void Frame()
        {
            Init();
            if (FrameSleepMs > 0) Thread.Sleep(FrameSleepMs);
            if (RealTime) { while (s_Clock.Elapsed.TotalSeconds < s_UnscaledTime) Thread.Sleep(1); }
            s_Context.RunAll();
            PollOperations();
            if (s_PendingScene != null) DoLoadScene();

            // Every frame advances time by exactly FrameTime (1/60 s by default), however long the
            // frame really took, whereas Unity measures each frame's real duration.
            s_DeltaTime = FrameTime;
            s_UnscaledTime += FrameTime;
            s_Time += FrameTime * Time.timeScale;
            s_Frame++;

            RunStarts();
            // Only Update, LateUpdate and OnRenderObject are sent each frame. Unlike Unity's
            // player loop, this loop never calls FixedUpdate or OnGUI.
            foreach (var mb in s_Live.ToArray()) if (mb.m_Started && mb.isActiveAndEnabled) Call(mb, "Update");
            ProcessDestroys();
            Animator.TickAll();
            ProcessDestroys();
            RunInvokes();
            RunCoroutines(false);
            s_Context.RunAll();
            ProcessDestroys();
            foreach (var mb in s_Live.ToArray()) if (mb.m_Started && mb.isActiveAndEnabled) Call(mb, "LateUpdate");
            foreach (var mb in s_Live.ToArray()) if (mb.m_Started && mb.isActiveAndEnabled) Call(mb, "OnRenderObject");
            RunCoroutines(true);
            ProcessDestroys();
            s_Live.RemoveAll(m => m.m_Destroyed);
            if (s_Quit) Quit();
        }

        static void RunStarts()
        {
            while (s_StartQueue.Count > 0)
            {
                var batch = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (var mb in batch)
                {
                    mb.m_StartQueued = false;
                    if (mb.m_Started || mb.m_Destroyed || !mb.isActiveAndEnabled) continue;
                    mb.m_Started = true;
                    if (Call(mb, "Start") is System.Collections.IEnumerator e) StartCoroutine(mb, e);
                }
            }
        }

        // ------------------------------------------------------------------ messages
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo FindMethod(Type type, string name, int maxParams)
        {
            if (s_Methods.TryGetValue((type, name + maxParams), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name && x.GetParameters().Length <= maxParams && !x.IsGenericMethodDefinition)
                     .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            s_Methods[(type, name + maxParams)] = m;
            return m;
        }

        /// <summary>Calls a method by name (any visibility, none or one parameter, as Invoke and StartCoroutine(string) do); exceptions are logged.</summary>
        internal static object CallByName(Object target, string name, object arg) => Invoke(target, FindMethod(target.GetType(), name, 1), arg);

        /// <summary>Sends a player-loop message (a parameterless method of that name).</summary>
        static object Call(Object target, string name) => Invoke(target, FindMethod(target.GetType(), name, 0), null);

        static object Invoke(Object target, MethodInfo m, object arg)
        {
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); return null; }
        }

        /// <summary>Runs a callback of the engine's own (events, completions), logging what it throws.</summary>
        internal static void Safe(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        // ------------------------------------------------------------------ object lifetime
        internal static void AddRoot(GameObject go) { go.m_Scene = s_ActiveScene; s_Roots.Add(go); }
        internal static void RemoveRoot(GameObject go) => s_Roots.Remove(go);
        internal static void MoveToDontDestroy(GameObject root) { if (root.m_Transform.m_Parent == null) root.m_Scene = DontDestroyHandle; }

        internal static IEnumerable<GameObject> AllLiveGameObjects(bool includeInactive)
        {
            foreach (var root in s_Roots.ToArray())
                if (!root.m_IsAsset && !root.m_Destroyed)
                    foreach (var go in Walk(root, includeInactive)) yield return go;
        }
        static IEnumerable<GameObject> Walk(GameObject go, bool includeInactive)
        {
            if (!includeInactive && !go.m_ActiveSelf) yield break;
            yield return go;
            foreach (var c in go.m_Transform.m_Children.ToArray())
                foreach (var g in Walk(c.m_GameObject, includeInactive)) yield return g;
        }

        internal static GameObject FindByPath(string path, bool fromRoot)
        {
            path = path.Trim().TrimStart('/');
            var parts = path.Split('/');
            if (!fromRoot && parts.Length == 1) return AllLiveGameObjects(false).FirstOrDefault(g => g.name == path);
            return MatchAmong(s_Roots.Where(r => !r.m_IsAsset && !r.m_Destroyed && r.m_ActiveSelf).ToArray(), parts, 0);
        }
        static GameObject Match(GameObject go, string[] parts, int i)
        {
            if (i == parts.Length) return go;
            return MatchAmong(go.m_Transform.m_Children.Select(c => c.m_GameObject).Where(g => g.m_ActiveSelf).ToArray(), parts, i);
        }
        static GameObject MatchAmong(GameObject[] candidates, string[] parts, int i)
        {
            // "name#k": the k-th (from 1) active object of that name, for rows of same-named copies
            // (unless one is literally named so).
            int h = parts[i].LastIndexOf('#');
            if (h > 0 && int.TryParse(parts[i].Substring(h + 1), out int k) && !candidates.Any(c => c.name == parts[i]))
            {
                var nth = candidates.Where(c => c.name == parts[i].Substring(0, h)).ElementAtOrDefault(k - 1);
                return nth == null ? null : Match(nth, parts, i + 1);
            }
            foreach (var c in candidates)
                if (c.name == parts[i])
                {
                    var hit = Match(c, parts, i + 1);
                    if (hit != null) return hit;
                }
            return null;
        }

        static bool Dormant(GameObject go) => go.m_IsAsset || go.m_Destroyed || go.m_Building || s_Deferring > 0;

        /// <summary>Ends the building of the objects under root and brings them to life (unless a scene is being built).</summary>
        internal static void FinishBuilding(GameObject root)
        {
            foreach (var t in root.GetComponentsInChildren<Transform>(true)) t.m_GameObject.m_Building = false;
            if (!root.m_IsAsset && s_Deferring == 0) ActivateTree(root);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError($"AddComponent: '{type}' is not a concrete Component type");
                return null;
            }
            if (type == typeof(Transform)) return go.m_Transform;
            if (type == typeof(RectTransform)) return MakeRectTransform(go);
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && !req.IsAbstract && go.GetComponent(req) == null) AddComponent(go, req);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (c is MonoBehaviour mb && !Dormant(go) && go.activeInHierarchy) Activate(mb);
            return c;
        }

        static RectTransform MakeRectTransform(GameObject go)
        {
            if (go.m_Transform is RectTransform r) return r;
            var old = go.m_Transform;
            var rt = new RectTransform { m_GameObject = go, m_Parent = old.m_Parent, m_LocalPosition = old.m_LocalPosition, m_LocalRotation = old.m_LocalRotation, m_LocalScale = old.m_LocalScale };
            rt.m_Children.AddRange(old.m_Children);
            foreach (var c in rt.m_Children) c.m_Parent = rt;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            go.m_Components[go.m_Components.IndexOf(old)] = rt;
            go.m_Transform = rt;
            old.m_Destroyed = true;
            return rt;
        }

        /// <summary>Awake (once) and OnEnable for a behaviour whose GameObject is active in the hierarchy.</summary>
        static void Activate(MonoBehaviour mb)
        {
            var go = mb.m_GameObject;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                s_Live.Add(mb);
                Call(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_OnEnableCalled && !mb.m_Destroyed && go.activeInHierarchy)
            {
                mb.m_OnEnableCalled = true;
                Call(mb, "OnEnable");
                QueueStart(mb);
            }
        }
        static void QueueStart(MonoBehaviour mb)
        {
            if (mb.m_Started || mb.m_StartQueued) return;
            mb.m_StartQueued = true;
            s_StartQueue.Add(mb);
        }

        /// <summary>Brings every component below go to life that is on an active object and not yet awake.</summary>
        internal static void ActivateTree(GameObject go)
        {
            if (Dormant(go) || !go.activeInHierarchy) return;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy || go.m_Destroyed) return;
                if (c is MonoBehaviour mb && !mb.m_Destroyed) Activate(mb);
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) ActivateTree(child.m_GameObject);
        }

        static void DeactivateTree(GameObject go)
        {
            // Every child active when the deactivation began, also one that an OnDisable below sets inactive.
            var children = go.m_Transform.m_Children.Where(child => child.m_GameObject.m_ActiveSelf).ToArray();
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb, _ => true);
                    if (mb.m_OnEnableCalled) { mb.m_OnEnableCalled = false; Call(mb, "OnDisable"); }
                }
            foreach (var child in children) DeactivateTree(child.m_GameObject);
        }

        internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
        {
            if (Dormant(go)) return;
            if (nowActive) ActivateTree(go); else DeactivateTree(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || b.m_GameObject == null || Dormant(b.m_GameObject) || !b.m_GameObject.activeInHierarchy) return;
            if (mb.m_Enabled) Activate(mb);
            else if (mb.m_OnEnableCalled) { mb.m_OnEnableCalled = false; Call(mb, "OnDisable"); }
        }

        internal static void AwakeScriptable(ScriptableObject so) { Call(so, "Awake"); Call(so, "OnEnable"); }

        internal static void QueueDestroy(Object obj, float delay) => s_Destroys.Add((obj, s_Time + delay));

        internal static void ProcessDestroys()
        {
            if (s_Destroys.Count == 0) return;
            var due = s_Destroys.Where(d => d.time <= s_Time).ToList();
            s_Destroys.RemoveAll(d => d.time <= s_Time);
            foreach (var d in due) if (d.obj) DestroyNow(d.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    if (!Dormant(go) && go.activeInHierarchy) DeactivateTree(go);
                    DestroyTree(go);
                    if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
                    else s_Roots.Remove(go);
                    break;
                case Component c:
                    if (c is MonoBehaviour mb)
                    {
                        StopCoroutines(mb, _ => true);
                        CancelInvoke(mb, null);
                        if (mb.m_OnEnableCalled) { mb.m_OnEnableCalled = false; Call(mb, "OnDisable"); }
                        if (mb.m_Awoken) Call(mb, "OnDestroy");
                    }
                    c.m_GameObject?.m_Components.Remove(c);
                    c.m_Destroyed = true;
                    break;
                case ScriptableObject so:
                    Call(so, "OnDisable"); Call(so, "OnDestroy");
                    so.m_Destroyed = true;
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb, _ => true);
                    CancelInvoke(mb, null);
                    if (mb.m_Awoken && !mb.m_Destroyed) Call(mb, "OnDestroy");
                }
            go.m_Destroyed = true;
            foreach (var c in go.m_Components) c.m_Destroyed = true;
            foreach (var child in go.m_Transform.m_Children.ToArray()) DestroyTree(child.m_GameObject);
        }

        // ------------------------------------------------------------------ coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, System.Collections.IEnumerator routine, string methodName = null)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (!owner || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{(owner ? owner.name : "null")}' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in s_Coroutines.ToArray())
                if (c.m_Owner == (object)owner && !c.m_Done && which(c)) { c.m_Done = true; s_Coroutines.Remove(c); }
        }

        static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                if (c.m_Stack.Count == 0) { Finish(c); return; }
                var top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, c.m_Owner); Finish(c); return; }
                if (c.m_Done) return;
                if (!moved) { c.m_Stack.Pop(); continue; }
                var y = top.Current;
                c.m_WaitFrame = s_Frame;
                if (y is System.Collections.IEnumerator nested) { c.m_Stack.Push(nested); continue; }
                c.m_Wait = y;
                if (y is WaitForSeconds ws) c.m_WaitUntil = s_Time + ws.m_Seconds;
                return;
            }
        }
        static void Finish(Coroutine c) { c.m_Done = true; s_Coroutines.Remove(c); }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            switch (c.m_Wait)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case Coroutine other: return other.m_Done;
                case AsyncOperation op: return op.isDone;
                case WaitForSeconds _: return !endOfFrame && s_Frame > c.m_WaitFrame && s_Time >= c.m_WaitUntil;
                // WaitForFixedUpdate falls into this case and resumes after the next frame's
                // Update, as yield null does. Unity resumes it after the next FixedUpdate step.
                default: return !endOfFrame && s_Frame > c.m_WaitFrame;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.m_Done) continue;
                if (!c.m_Owner || !c.m_Owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                if (Ready(c, endOfFrame)) { c.m_Wait = null; Advance(c); }
            }
        }

        static readonly List<AsyncOperation> s_Polled = new List<AsyncOperation>();
        /// <summary>Polls an operation each frame until it is done (its completion then runs on the loop).</summary>
        internal static void Track(AsyncOperation op) { lock (s_Polled) s_Polled.Add(op); }
        static void PollOperations()
        {
            AsyncOperation[] ops;
            lock (s_Polled) ops = s_Polled.ToArray();
            foreach (var op in ops) if (op.isDone) lock (s_Polled) s_Polled.Remove(op);
        }

        // ------------------------------------------------------------------ Invoke
        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
            => s_Invokes.Add(new Invocation { owner = owner, method = method, time = s_Time + delay, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour owner, string method)
            => s_Invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour owner, string method)
            => s_Invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method));

        static void RunInvokes()
        {
            foreach (var inv in s_Invokes.ToArray())
            {
                if (inv.time > s_Time || !s_Invokes.Contains(inv)) continue;
                if (!inv.owner) { s_Invokes.Remove(inv); continue; }
                if (inv.repeat > 0f) inv.time += inv.repeat; else s_Invokes.Remove(inv);
                Call(inv.owner, inv.method);
            }
        }

        // ------------------------------------------------------------------ scenes
        internal const int DontDestroyHandle = -1;
        internal static readonly List<string> s_SceneNames = new List<string> { "" };
        static readonly List<Action> s_SceneActions = new List<Action> { null };
        internal static int s_ActiveScene;
        static string s_PendingScene;
        static AsyncOperation s_PendingOp;

        internal static AsyncOperation QueueSceneLoad(string name)
        {
            Init();
            if (!s_SceneNames.Contains(name)) { Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been registered (Engine.RegisterScene)."); return null; }
            s_PendingScene = name;
            s_PendingOp?.InvokeCompletion();
            s_PendingOp = new AsyncOperation();
            return s_PendingOp;
        }

        static void DoLoadScene()
        {
            var name = s_PendingScene; var op = s_PendingOp;
            s_PendingScene = null; s_PendingOp = null;
            var old = new Scene(s_ActiveScene);
            foreach (var r in s_Roots.ToArray()) if (!r.m_IsAsset && r.m_Scene == s_ActiveScene) DestroyNow(r);
            if (old.handle != 0) Safe(() => SceneManager.RaiseUnloaded(old));
            s_ActiveScene = s_SceneNames.IndexOf(name);
            var scene = new Scene(s_ActiveScene);
            s_Deferring++;
            try
            {
                s_SceneActions[s_ActiveScene]?.Invoke();
                foreach (var r in s_Roots.Where(r => r.m_Scene == s_ActiveScene && !r.m_IsAsset).ToArray()) JsonAssets.FillPlaceholders(r);
            }
            catch (Exception e) { Debug.LogException(e); }
            finally { s_Deferring--; }
            foreach (var r in s_Roots.ToArray()) if (!r.m_IsAsset && !r.m_Destroyed) ActivateTree(r);
            Safe(() => SceneManager.RaiseActiveChanged(old, scene));
            Safe(() => SceneManager.RaiseLoaded(scene, LoadSceneMode.Single));
            op?.InvokeCompletion();
        }

        // ------------------------------------------------------------------ quitting
        internal static void RequestQuit() => s_Quit = true;
        static bool s_QuitDone;
        static void Quit()
        {
            if (s_QuitDone) return;
            s_QuitDone = true;
            s_Quit = true;
            foreach (var mb in s_Live.ToArray()) if (!mb.m_Destroyed) Call(mb, "OnApplicationQuit");
            Safe(Application.RaiseQuitting);
            PlayerPrefs.Save();
        }
    }
}
