/*
 * Plays interaction sounds on fixed channels: index 0 for one-shot sounds and index 1 for a single
 * looping effect. DOTween fades the loop channel's volume in and out, so the loop methods need at
 * least two channels.
 */
using DG.Tweening;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class InteractionsPlayer
    {
        private readonly AudioSource[] channels;

        public InteractionsPlayer(AudioSource[] interactionChannels)
        {
            channels = interactionChannels;
        }
            
        public void Stop()
        {
            for (var i = 0; i < channels.Length; ++i)
            {
                channels[i].Stop();
            }
        }

        public void PlayOneShotSound(AudioClip clip)
        {
            channels[0].PlayOneShot(clip);
        }

        public void PlayLoopSfx(AudioClip clip, float delay, bool withFade)
        {
            var loopChannel = channels[1];
            if (loopChannel == null)
            {
                return;
            }

            // Kills any fade still running on this source, such as a fade-out from StopLoopSfx, so
            // its completion callback cannot stop the newly started clip.
            loopChannel.DOKill();

            if (withFade)
            {
                // Fades from the current volume up to full over one second while playback starts.
                loopChannel.DOFade(1f, 1f);
            }
            else
            {
                loopChannel.volume = 1f;
            }

            loopChannel.clip = clip;
            loopChannel.PlayDelayed(delay);
        }
        
        public void StopLoopSfx(bool withFade)
        {
            var loopChannel = channels[1];
            if (loopChannel == null)
            {
                return;
            }

            if (withFade)
            {
                // The source is stopped and its clip cleared only after the three-second fade
                // reaches silence.
                loopChannel.DOFade(0f, 3f).OnComplete(() =>
                {
                    loopChannel.Stop();
                    loopChannel.clip = null;
                });
            }
            else
            {
                loopChannel.volume = 0f;
                loopChannel.Stop();
                loopChannel.clip = null;
            }
        }
    }
}
