/*
 * Holds inspector-tuned settings and one shared random source that ParticleController uses to
 * schedule chimney smoke: the wait between reshuffles, how many chimneys may smoke at once, and
 * each chimney's start delay.
 */
using System;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Serializable]
    public class ChimneysParticleSetup
    {
        [SerializeField]
        private int minRandomTime;
        [SerializeField]
        private int maxRandomTime;

        [SerializeField]
        private int maxAmount;

        [SerializeField]
        private int maxRandomDelay;

        private readonly System.Random random = new System.Random();

        public float TimeStamp { get; set; }

        /// <summary>
        /// System.Random.Next excludes its upper bound, so with 5 and 10 the wait is a whole number
        /// from 5 to 9 seconds.
        /// </summary>
        public float GetRandomTime => random.Next(this.minRandomTime, this.maxRandomTime);

        public bool RandomActive => this.random.NextDouble() >= 0.5; // 50% chance to play

        public float RandomDelay => this.random.Next(0, this.maxRandomDelay);

        public int MaxAmount => this.maxAmount;
    }
}
