/*
 * Plays randomly chosen clips across a set of AudioSources. Play only sets a flag, and the owner's
 * per-frame Update starts the next clip whenever the current channel is not playing. Each new clip
 * moves to the next channel in round-robin order and stops the previous one. A single clip is set
 * to loop. SetMusic replaces the clip list and stops channels holding clips from the new list.
 */
using UnityEngine;
using DG.Tweening;

namespace PELSALIA.AoK
{
    public sealed class MusicPlayer
    {
        private readonly AudioSource[] Channels;

        private AudioClip[] Musics;

        /// <summary>
        /// Index into Channels of the source that is current. It starts at 0.
        /// </summary>
        private int CurrentUsedChannelIndex;

        /// <summary>
        /// -1 until the first pick, so the first random choice is never adjusted.
        /// </summary>
        private int CurrentMusicIndex;

        private bool IsPlayingWanted;

        public MusicPlayer(AudioSource[] channels)
        {
            this.Channels = channels;
            this.CurrentMusicIndex = -1;
        }

        public void SetMusic(AudioClip[] clips)
        {
            this.Musics = clips;
            for (int i = 0; i < this.Channels.Length; ++i)
            {
                var c = this.Channels[i];
                c.loop = false;
                // Turns looping off on every channel. Channels holding a clip from the new list
                // are stopped and cleared, while other clips play on until they end and Update
                // moves on.
                if (c.isPlaying || c.clip != null)
                {
                    for (int j = 0; j < this.Musics.Length; ++j)
                    {
                        if (this.Musics[j] == c.clip)
                        {
                            c.Stop();
                            c.clip = null;
                        }
                    }
                }
            }
        }

        public void Play()
        {
            if (this.Musics == null || this.Musics.Length == 0 || this.Channels == null || this.Channels.Length == 0)
            {
                return;
            }

            IsPlayingWanted = true;
        }

        public void Stop()
        {            
            IsPlayingWanted = false;
            
            for (int i = 0; i < this.Channels.Length; ++i)
            {
                this.Channels[i].Stop();
                this.Channels[i].clip = null;
            }
        }

        public void SetVolume(float newVolume)
        {
            for (int i = 0; i < this.Channels.Length; ++i)
            {
                this.Channels[i].volume = newVolume;
            }
        }

        private void StartNextMusic()
        {
            // Wraps to 0 past the last channel. With one channel, the same source is reused.
            int nextChannelIndex = this.CurrentUsedChannelIndex + 1;
            if (nextChannelIndex >= this.Channels.Length)
            {
                nextChannelIndex = 0;
            }

            var nextClip = this.GetNextAudioClip();
            var currentAudioSource = this.Channels[this.CurrentUsedChannelIndex];
            var nextAudioSource = this.Channels[nextChannelIndex];
            currentAudioSource.Stop();
            currentAudioSource.clip = null;
            nextAudioSource.clip = nextClip;
            // A single clip loops forever, so Update never sees its channel stop.
            nextAudioSource.loop = this.Musics.Length <= 1;
            nextAudioSource.Play();
            this.CurrentUsedChannelIndex = nextChannelIndex;
        }

        private AudioClip GetNextAudioClip()
        {
            // If the random index equals the one just played, it moves up by one and wraps at the
            // end, avoiding an immediate repeat when there are several clips. For example, with 3
            // clips, last played 1, and a pick of 1, the result is 2.
            int clipIndex = Random.Range(0, this.Musics.Length - 1);
            if (clipIndex == this.CurrentMusicIndex)
            {
                if (clipIndex == this.Musics.Length - 1)
                {
                    clipIndex = 0;
                }
                else
                {
                    ++clipIndex;
                }
            }
            this.CurrentMusicIndex = clipIndex;
            return this.Musics[clipIndex];
        }

        public void Update()
        {
            if (this.IsPlayingWanted)
            {
                // At start the idle channel 0 reports not playing, so the first Update after Play
                // starts a clip on channel 1, or on channel 0 if there is only one.
                if (!this.Channels[this.CurrentUsedChannelIndex].isPlaying)
                {
                    this.StartNextMusic();
                }
            }
        }
    }
}
