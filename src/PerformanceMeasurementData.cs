/*
 * Plain record of frame rate and memory figures that PerformanceTracker fills when its measurement
 * window ends.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    public class PerformanceMeasurementData
    {
        public int maxFps;
        public int minFps = 255;
        public int meanFps;
        public int fps;

        public int minMemory;
        public int maxMemory;
        public int meanMemory;

        public string perfromanceTrigger;
    }
}
