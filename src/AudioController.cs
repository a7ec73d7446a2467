/*
 * Scene-persistent MonoBehaviour that registers itself with SceneInfoService while enabled. It
 * forwards music and interaction-sound calls to a MusicPlayer and an InteractionsPlayer built from
 * its serialized AudioSource arrays. Each player exists only when its array is non-empty, and the
 * music methods quietly do nothing without one. Update drives the MusicPlayer each frame, and
 * interaction sounds are looked up by type in a configuration dictionary.
 */
using DG.Tweening;
using UnityEngine;

namespace PELSALIA.AoK
{
    public sealed class AudioController : MonoBehaviour
    {
        [SerializeField] 
        private AudioSource[] musicChannels;

        [SerializeField]
        private AudioSource[] interactionChannels; 

        private InteractionsPlayer interactionPlayer;
        private MusicPlayer musicPlayer;
        
        /// <summary>
        /// Starts empty, so interaction sounds play nothing until SetInteractionSoundConfiguration
        /// supplies entries.
        /// </summary>
        private InteractionAudioConfigurationDictionary interactionSoundsDictionary = new InteractionAudioConfigurationDictionary();

        private void Awake()
        {
            // Keeps the controller and its AudioSources alive across scene loads, so music is not
            // cut by a scene change.
            DontDestroyOnLoad(this);

            if (interactionChannels != null && interactionChannels.Length > 0)
            {
                interactionPlayer = new InteractionsPlayer(interactionChannels);
            }
            
            if (musicChannels != null && musicChannels.Length > 0)
            {
                musicPlayer = new MusicPlayer(musicChannels);
            }
        }

        private void OnEnable()
        {
            SceneInfoService.Register(this);
        }

        /// <summary>
        /// Unregisters and silences both players, so a disabled controller leaves no audio running.
        /// </summary>
        private void OnDisable()
        {
            SceneInfoService.Remove<AudioController>();
            
            if (interactionPlayer != null)
            {
                interactionPlayer.Stop();
            }
            
            if (musicPlayer != null)
            {
                musicPlayer.Stop();
            }
        }
        
        /// <summary>
        /// Polled every frame because MusicPlayer detects a finished track only by checking whether
        /// its channel is still playing.
        /// </summary>
        private void Update()
        {
            if (musicPlayer != null)
            {
                musicPlayer.Update();
            }
        }

        public void SetMusicClips(AudioClip[] clips)
        {
            if (musicPlayer != null)
            {
                musicPlayer.SetMusic(clips);
            }
        }

        public void StartMusic()
        {
            if (musicPlayer != null)
            {
                musicPlayer.Play();
            }
        }

        public void StopMusic()
        {
            if (musicPlayer != null)
            {
                musicPlayer.Stop();
            }
        }

        public void SetMusicVolume(float newVolume)
        {
            if (musicPlayer != null)
            {
                musicPlayer.SetVolume(newVolume);
            }
        }

        public void SetInteractionSoundConfiguration(InteractionSoundsConfiguration configuration)
        {
            // Replaces the whole dictionary rather than merging into the previous one.
            interactionSoundsDictionary = configuration.InteractionAudioConfiguration;
        }
        
        public void PlayInteractionSound(InteractionSoundType soundType)
        {
            // Sound types missing from the dictionary play nothing.
            if (interactionSoundsDictionary.TryGetValue(soundType, out var clip))
            {
                interactionPlayer.PlayOneShotSound(clip);
            }
        }

        public void PlayLoopSfx(InteractionSoundType soundType, float delay, bool withFade)
        {
            if (interactionSoundsDictionary.TryGetValue(soundType, out var clip))
            {
                interactionPlayer.PlayLoopSfx(clip,delay, withFade);
            }
        }

        public void StopLoopSfx(bool withFade)
        {
            interactionPlayer.StopLoopSfx(withFade);
        }
    }
}
