// Stand-in for Unity's SceneManagement: scenes are registered by the host (Engine.RegisterScene) and loaded in Single mode.
using System;
using System.Linq;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        public int handle => m_Handle;
        public string name => m_Handle == Engine.DontDestroyHandle ? "DontDestroyOnLoad" : m_Handle >= 0 && m_Handle < Engine.s_SceneNames.Count ? Engine.s_SceneNames[m_Handle] : null;
        public int buildIndex => m_Handle > 0 ? m_Handle - 1 : -1;
        public bool isLoaded => m_Handle == Engine.s_ActiveScene || m_Handle == Engine.DontDestroyHandle;
        public bool IsValid() => m_Handle != 0 || Engine.s_ActiveScene == 0;
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects()
        {
            int h = m_Handle;
            return Engine.s_Roots.Where(r => r.m_Scene == h && !r.m_IsAsset && !r.m_Destroyed).ToArray();
        }
        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;
        internal static void RaiseLoaded(Scene s, LoadSceneMode m) => sceneLoaded?.Invoke(s, m);
        internal static void RaiseUnloaded(Scene s) => sceneUnloaded?.Invoke(s);
        internal static void RaiseActiveChanged(Scene a, Scene b) => activeSceneChanged?.Invoke(a, b);

        public static int sceneCount => 1;
        public static Scene GetActiveScene() => new Scene(Engine.s_ActiveScene);
        /// <summary>
        /// An unknown name gives handle 0 here, not an invalid scene as in Unity: IndexOf returns
        /// -1 and Math.Max turns it into 0.
        /// </summary>
        public static Scene GetSceneByName(string name) => new Scene(Math.Max(0, Engine.s_SceneNames.IndexOf(name)));
        /// <summary>Loads the registered scene at the start of the next frame (Single mode).</summary>
        public static void LoadScene(string sceneName) => Engine.QueueSceneLoad(sceneName);
        /// <summary>
        /// mode is ignored, so Additive also loads in Single mode, unlike Unity, which keeps open
        /// scenes.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.QueueSceneLoad(sceneName);
        public static void LoadScene(int sceneBuildIndex) => Engine.QueueSceneLoad(Engine.s_SceneNames[sceneBuildIndex + 1]);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.QueueSceneLoad(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Engine.QueueSceneLoad(sceneName);
    }
}
