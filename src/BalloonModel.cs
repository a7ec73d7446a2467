/*
 * Holds the current balloon offer and derives its phase from a deadline measured on
 * TimeUtil.RealTimeSinceStartup. SetBalloon stores the offer and its deadline, then raises
 * PhaseChanged if the phase or the remaining time differs. UpdatePhase only re-evaluates the
 * phase, so the caller must call it repeatedly for timed transitions to be noticed, and it raises
 * the event only on a phase change.
 */
using System;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
    public static class BalloonModel
    {
        public static event Action<BalloonPhase, float> PhaseChanged;

        private static float endTimestamp;

        public static int Id { get; private set; }

        public static int Level { get; private set; }

        private static int BufferDuration;

        public static BalloonPhase Phase { get; private set; }

        public static void SetBalloon(int id, int level, int remainingTime, int bufferDuration)
        {
            var lastPhase = Phase;
            // Read before the fields change, so it uses the old deadline and the old phase's
            // buffer rule.
            var lastRemainingTime = RemainingTime;

            Id = id;
            Level = level;
            BufferDuration = bufferDuration;

            endTimestamp = TimeUtil.RealTimeSinceStartup + remainingTime;

            AdjustPhase();

            var newRemainingTime = RemainingTime;

            if (lastPhase != Phase || Mathf.Abs(lastRemainingTime - newRemainingTime) > float.Epsilon)
            {
                PhaseChanged.Dispatch(Phase, newRemainingTime);
            }
        }

        public static void UpdatePhase()
        {
            var lastPhase = Phase;
            AdjustPhase();

            if (lastPhase != Phase)
            {
                PhaseChanged.Dispatch(Phase, RemainingTime);
            }
        }

        /// <summary>
        /// In Purchase it subtracts the buffer, counting down to the end of the purchase window.
        /// SetBalloon with remainingTime 100 and buffer 20 shows 80; after 80 seconds the phase
        /// becomes PurchaseBuffer and it shows the 20 seconds left.
        /// </summary>
        public static float RemainingTime
        {
            get
            {
                var remainingTime = endTimestamp - TimeUtil.RealTimeSinceStartup;
                if (Phase == BalloonPhase.Purchase)
                {
                    remainingTime -= BufferDuration;
                }

                return remainingTime;
            }
        }

        private static void AdjustPhase()
        {
            var currentTimestamp = TimeUtil.RealTimeSinceStartup;
            var remainingTime = endTimestamp - currentTimestamp;

            // Id 0 has no offer content. It goes straight to Idle once
            // time has run out.
            if (Id == 0)
            {
                Phase = remainingTime <= 0 ? BalloonPhase.Idle : BalloonPhase.Cooldown;
            }
            else if (remainingTime - BufferDuration > 0)
            {
                Phase = BalloonPhase.Purchase;
            }
            else
            {
                // Reached once the purchase window has ended; the buffer runs until the next
                // balloon is requested.
                Phase = BalloonPhase.PurchaseBuffer;
            }
        }
    }
}
