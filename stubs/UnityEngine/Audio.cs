// Stand-in for Unity's AudioSource and AudioListener: they keep their settings and playing state; no sound is made.
namespace UnityEngine
{
    public class AudioBehaviour : Behaviour { }

    public sealed class AudioSource : AudioBehaviour
    {
        [SerializeField] private AudioClip m_audioClip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_Mute;
        [SerializeField] private bool m_PlayOnAwake = true;
        private bool m_Playing;
        private float m_StartTime;

        public AudioClip clip { get => m_audioClip; set => m_audioClip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public float time => m_Playing ? Time.time - m_StartTime : 0f;

        // Playing lasts the clip's length (for ever when looping), measured on the game clock.
        public bool isPlaying => m_Playing && isActiveAndEnabled && m_audioClip != null
            && (m_Loop || Time.time < m_StartTime + m_audioClip.length / Mathf.Max(m_Pitch, 0.01f));

        public void Play() { m_Playing = true; m_StartTime = Time.time; }
        public void PlayDelayed(float delay) { m_Playing = true; m_StartTime = Time.time + delay; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() => m_Playing = false;
        /// <summary>
        /// Pause only clears the playing flag, and UnPause sets it again without moving the start
        /// time, so time and the clip's end keep counting through the pause, while Unity resumes
        /// from the position where it paused.
        /// </summary>
        public void Pause() => m_Playing = false;
        public void UnPause() => m_Playing = true;
    }

    public sealed class AudioListener : AudioBehaviour
    {
        public static bool pause { get; set; }
        public static float volume { get; set; } = 1f;
    }
}
