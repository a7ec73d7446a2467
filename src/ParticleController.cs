/*
 * Scene component that turns ParticleService events into pooled particle instances. While enabled,
 * on add it takes an instance from the pool for the event's type, positions it and plays it. On
 * remove it stops and returns the instance with the matching id, and on remove-all it empties
 * every pool. Each frame it also checks a timer. When the timer expires, it reschedules and
 * reshuffles chimney smoke: active chimneys each get a coin-flip chance to start after a random
 * delay, up to MaxAmount, and the rest are stopped.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    public class ParticleController : MonoBehaviour
    {
        [SerializeField]
        private ParticlePoolDictionary particlePools;

        [SerializeField]
        private ChimneysParticleSetup chimneysSetup;

        public void OnEnable()
        {
            ParticleService.ParticleAdded += this.OnParticleAdded;
            ParticleService.ParticleRemoved += this.OnParticleRemoved;

            ParticleService.ParticleAllRemoved += this.OnAllParticleRemoved;
        }

        /// <summary>
        /// Unsubscribing on disable keeps the static events from calling into a disabled or
        /// destroyed controller.
        /// </summary>
        public void OnDisable()
        {
            ParticleService.ParticleAdded -= this.OnParticleAdded;
            ParticleService.ParticleRemoved -= this.OnParticleRemoved;

            ParticleService.ParticleAllRemoved -= this.OnAllParticleRemoved;
        }

        public void Update()
        {
            if (chimneysSetup.TimeStamp - TimeUtil.RealTimeSinceStartup <= 0)
            {
                // At time 100 with a random wait of 7, the next reshuffle happens at 107.
                chimneysSetup.TimeStamp = TimeUtil.RealTimeSinceStartup + chimneysSetup.GetRandomTime;

                ParticlePool particlePool;
                if (this.particlePools.TryGetValue(ParticleType.ChimneySmoke, out particlePool))
                {
                    var particlesCount = particlePool.ActiveElements.Count;
                    var count = 0;

                    for (int i = 0; i < particlesCount; i++)
                    {
                        var particle = particlePool.ActiveElements[i];

                        // Once MaxAmount chimneys have started, every later one is stopped, and
                        // earlier ones that lose the coin flip are stopped too. Play with a delay
                        // does nothing for a chimney that is already playing.
                        if (count < this.chimneysSetup.MaxAmount && this.chimneysSetup.RandomActive)
                        {
                            particle.Play(this.chimneysSetup.RandomDelay);
                            count++;
                        }
                        else
                        {
                            particle.Stop();
                        }
                    }
                }
            }
        }

        private void OnParticleAdded(int id, ParticleType type, Vector3 position)
        {
            ParticlePool particlePool;
            // Types with no configured pool are ignored.
            if (this.particlePools.TryGetValue(type, out particlePool))
            {
                var particle = particlePool.GetElementFromPool();

                particle.Id = id;
                particle.ParticleType = type;
                particle.transform.position = position;
                particle.Play();
            }
        }

        private void OnAllParticleRemoved()
        {
            foreach (var pool in this.particlePools.Values)
            {
                // Walks the list backwards so the loop stays valid if returning an element removes
                // it from ActiveElements.
                for (int i = pool.ActiveElements.Count-1; i >=0; i--)
                {
                    var particle = pool.ActiveElements[i];
                    particle.Stop();
                    pool.ReturnToPool(particle);
                }
            }
        }

        private void OnParticleRemoved(int id, ParticleType type)
        {
            ParticlePool particlePool;
            if (this.particlePools.TryGetValue(type, out particlePool))
            {
                for (int i = 0; i < particlePool.ActiveElements.Count; i++)
                {
                    var particle = particlePool.ActiveElements[i];
                    if (particle.Id == id)
                    {
                        particle.Stop();
                        particlePool.ReturnToPool(particle);

                        // Stops at the first match, so only one instance per id and type is
                        // removed.
                        break;
                    }
                }
            }
        }
    }
}
