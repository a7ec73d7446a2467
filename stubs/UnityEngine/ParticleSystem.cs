// Stand-in for Unity's ParticleSystem: it keeps its playing state and settings; no particle is made.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [SerializeField] private float m_Duration = 5f;
        [SerializeField] private bool m_Looping = true;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private bool m_EmissionEnabled = true;
        private bool m_Playing;
        private float m_StartTime;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        // A non-looping system plays for its duration, measured on the game clock.
        public bool isPlaying => m_Playing && (m_Looping || Time.time < m_StartTime + m_Duration);
        public bool isStopped => !isPlaying;
        public bool isPaused => false;
        public bool isEmitting => isPlaying && m_EmissionEnabled;
        public float time => isPlaying ? Time.time - m_StartTime : 0f;

        public void Play() => Play(true);
        public void Play(bool withChildren) => ForEach(withChildren, p => { p.m_Playing = true; p.m_StartTime = Time.time; });
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) => ForEach(withChildren, p => p.m_Playing = false);
        /// <summary>
        /// Pause here does what Stop does, so isPaused stays false and a later Play restarts the
        /// clock at zero; in Unity a paused system reports isPaused and Play resumes it where it
        /// left off.
        /// </summary>
        public void Pause(bool withChildren = true) => Stop(withChildren);
        public void Clear(bool withChildren = true) { }
        /// <summary>
        /// Simulate does nothing here, so time and isPlaying are untouched; in Unity it advances
        /// the system by t seconds.
        /// </summary>
        public void Simulate(float t, bool withChildren = true) { }

        private void ForEach(bool withChildren, System.Action<ParticleSystem> action)
        {
            if (!withChildren || gameObject == null) { action(this); return; }
            foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) action(p);
        }

        public struct MainModule
        {
            private readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            public float duration { get => m_System.m_Duration; set => m_System.m_Duration = value; }
            public bool loop { get => m_System.m_Looping; set => m_System.m_Looping = value; }
            public bool playOnAwake { get => m_System.m_PlayOnAwake; set => m_System.m_PlayOnAwake = value; }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem m_System;
            internal EmissionModule(ParticleSystem system) { m_System = system; }
            public bool enabled { get => m_System.m_EmissionEnabled; set => m_System.m_EmissionEnabled = value; }
        }
    }
}
