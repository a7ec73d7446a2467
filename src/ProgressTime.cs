/*
 * Tracks a countdown by storing the absolute time at which it ends, and computes the remaining
 * time on each read from the real time since startup.
 */
using PELSALIA.AoK;

namespace PELSALIA.AoK
{
    public class ProgressTime
    {
        private readonly float halfTimeStamp;

        public ProgressTime(float remainingTime, float totalTime)
        {
            InitialTimeStamp = remainingTime + TimeUtil.RealTimeSinceStartup;
            TotalTime = totalTime;
            // Half of the total, compared against the remaining time: with total 60 and remaining
            // 40, IsHalfTime turns true 10 seconds later, at 30 left.
            halfTimeStamp = TotalTime / 2f;
        }

        /// <summary>
        /// Keeps falling below zero after completion, because it is not clamped.
        /// </summary>
        public float RemainingTime => InitialTimeStamp - TimeUtil.RealTimeSinceStartup;
        public float InitialTimeStamp { get; private set; }
        public bool IsHalfTime => RemainingTime <= halfTimeStamp;
        public bool IsComplete => RemainingTime <= 0f;
        public float TotalTime { get; }
        public void UpdateRemainingTime(float remainingTime)
        {
            InitialTimeStamp = remainingTime + TimeUtil.RealTimeSinceStartup;
        }

        public override string ToString()
        {
            return string.Format("RemainingTime: {0}", RemainingTime);
        }
    }
}
