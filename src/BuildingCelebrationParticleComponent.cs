/*
 * Plays a pooled particle effect with an interaction sound, then asks the particle service to hide
 * it once twice the first particle system's duration has passed in real time.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    public class BuildingCelebrationParticleComponent : ParticleComponent
    {
        [SerializeField]
        private InteractionSoundType SoundType;

        private float TimeStamp;

        public override void Play()
        {
            base.Play();
            AudioService.PlayInteractionSound(this.SoundType);
            // The deadline is twice the duration: a 1.5 s system started at 10 s is hidden once
            // real time reaches 13 s.
            this.TimeStamp = TimeUtil.RealTimeSinceStartup + Duration * 2;
        }

        public void Update()
        {
            if (TimeStamp - TimeUtil.RealTimeSinceStartup <= 0)
            {
                ParticleService.HideParticle(Id, ParticleType);
            }
        }
    }
}
