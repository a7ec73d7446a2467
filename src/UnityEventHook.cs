using System;
using System.Collections;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Application events and coroutines for code that is not a MonoBehaviour. Touching any member
    /// creates the persistent object that receives Unity's callbacks, so no scene setup is needed.
    /// </summary>
    public static class UnityEventHook
    {
        /// <summary>
        /// The app went to the background; the argument is Time.realtimeSinceStartup at that moment.
        /// </summary>
        public static event Action<float> Paused;

        /// <summary>
        /// The app came back; the argument is the time in seconds it was paused.
        /// </summary>
        public static event Action<float> Resumed;

        public static event Action Focused;
        public static event Action LostFocus;
        public static event Action Quitting;

        static readonly UnityEventHookBehaviour instance;

        static UnityEventHook()
        {
            var container = new GameObject("UnityEventHook");
            instance = container.AddComponent<UnityEventHookBehaviour>();
            UnityEngine.Object.DontDestroyOnLoad(container);
        }

        public static Coroutine StartCoroutine(IEnumerator routine)
        {
            return instance.StartCoroutine(routine);
        }

        internal static void OnPaused(float time) => Paused.Dispatch(time);
        internal static void OnResumed(float pausedTime) => Resumed.Dispatch(pausedTime);
        internal static void OnFocusChanged(bool focus)
        {
            if (focus) Focused.Dispatch(); else LostFocus.Dispatch();
        }
        internal static void OnQuitting() => Quitting.Dispatch();
    }

    /// <summary>
    /// Forwards Unity's application callbacks to UnityEventHook.
    /// </summary>
    public class UnityEventHookBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Negative while not paused; Unity also reports an unpause at start, which is no resume.
        /// </summary>
        float pausedAt = -1f;

        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                pausedAt = Time.realtimeSinceStartup;
                UnityEventHook.OnPaused(pausedAt);
            }
            else if (pausedAt >= 0f)
            {
                float pausedTime = Time.realtimeSinceStartup - pausedAt;
                pausedAt = -1f;
                UnityEventHook.OnResumed(pausedTime);
            }
        }

        void OnApplicationFocus(bool focus)
        {
            UnityEventHook.OnFocusChanged(focus);
        }

        void OnApplicationQuit()
        {
            UnityEventHook.OnQuitting();
        }
    }
}
