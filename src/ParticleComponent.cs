/*
 * Pooled wrapper that starts and stops every ParticleSystem under its object as one effect,
 * optionally after a delay. Awake collects the child systems, including inactive ones, and marks
 * the component as playing if any is already running. From then on, the isPlaying flag makes Play
 * and Stop ignore repeated calls. Id and ParticleType let the controller and service find the
 * instance again.
 */
using System.Collections;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class ParticleComponent : AGameObjectPoolable
    {
        public int Id { get; set; }

        public ParticleType ParticleType { protected get; set; }

        private Coroutine coroutine;
        private ParticleSystem[] particles;
        private bool isPlaying;

        public void Awake()
        {
            this.particles = this.GetComponentsInChildren<ParticleSystem>(includeInactive: true);
            for (int i = this.particles.Length - 1; i >= 0; i--)
            {
                if (this.particles[i].isPlaying)
                {
                    isPlaying = true;
                    return;
                }
            }
        }

        public virtual void Play()
        {
            if (this.isPlaying)
            {
                return;
            }

            foreach (var ps in this.particles)
            {
                // Passing false plays each system without its children, since every child system
                // is already in the array.
                ps.Play(false);
            }
            this.isPlaying = true;
        }

        public void Stop()
        {
            if (!this.isPlaying)
            {
                return;
            }

            foreach (var ps in this.particles)
            {
                ps.Stop(false);
            }
            this.isPlaying = false;
        }

        public void Play(float delay)
        {
            if (this.isPlaying)
            {
                return;
            }

            // A pending delayed start is cancelled, so only the latest delay applies.
            if (this.coroutine != null)
            {
                StopCoroutine(this.coroutine);
            }
            this.coroutine = StartCoroutine(this.WaitBeforePlay(delay));
        }

        private IEnumerator WaitBeforePlay(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);

            this.Play();
        }

        /// <summary>
        /// The duration of the first system found, or 0 when there are none.
        /// </summary>
        protected float Duration => this.particles.Length > 0 ? this.particles[0].main.duration : 0;
    }
}
