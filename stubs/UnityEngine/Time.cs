// Stand-in for Unity's Time: simulated clock advanced by the player loop (Engine.FrameTime per frame).
namespace UnityEngine
{
    public static class Time
    {
        public static float time => Engine.s_Time;
        public static float deltaTime => Engine.s_DeltaTime * timeScale;
        public static float unscaledDeltaTime => Engine.s_DeltaTime;
        public static float unscaledTime => Engine.s_UnscaledTime;
        public static float realtimeSinceStartup => Engine.s_UnscaledTime;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount => Engine.s_Frame;
    }
}
