/*
 * Collects frame rate and memory samples for each frame over a time window. Once the elapsed time
 * passes that window, it writes the minimum, maximum, mean and overall frame rate, plus the memory
 * figures, into the supplied data object, sends it to Tracking and raises
 * PerformanceTrackingFinished. UpdateData must be called once per frame with that frame's delta
 * time.
 */
using System;
using UnityEngine;

namespace PELSALIA.AoK
{
  /// <summary>
  /// Class that tracks performance of the client over a specific period of time
  /// </summary>
  public class PerformanceTracker
  {
    float durationInSeconds;

    int frames;
    float maxFps;
    float meanFps;
    float finalFps;

    int maxMemory;
    int meanMemory;

    /// <summary>
    /// Both start high so the first sample sets the minimum; the memory minimum starts at
    /// int.MaxValue.
    /// </summary>
    float minFps = 255;
    int minMemory = int.MaxValue;

    readonly float timeSpanInSeconds;


    public PerformanceTracker(PerformanceMeasurementData data, float time = 10.0f)
    {
      PerformanceMeasurementData = data;

      this.timeSpanInSeconds = time;
    }

    PerformanceMeasurementData PerformanceMeasurementData { get; }

    public event Action<PerformanceTracker> PerformanceTrackingFinished;

    /// <summary>
    /// Updates the Data for the tracker based on the DeltaTime e.g. fps
    /// </summary>
    public void UpdateData(float currentDeltaTime)
    {
      durationInSeconds += currentDeltaTime;
      frames++;

      // A NaN delta gives a NaN rate and the sample is skipped, but it has already been added to
      // frames and to the duration.
      float fps = 1 / currentDeltaTime;

      if (float.IsNaN(fps))
        return;

      minFps = Mathf.Min(minFps, fps);
      maxFps = Mathf.Max(maxFps, fps);
      meanFps += fps;

      var memoryInformation = MemoryHelper.GetMemInfo();
      minMemory = Mathf.Min(minMemory, memoryInformation.memused);
      maxMemory = Mathf.Max(maxMemory, memoryInformation.memused);
      meanMemory += memoryInformation.memused;

      if (durationInSeconds > timeSpanInSeconds)
      {
        // The overall rate is frames divided by elapsed time; for example, 630 frames in 10.5
        // seconds give 60.
        finalFps = frames / durationInSeconds;
        // Both means divide their running sums by the same frame count; the memory mean uses
        // integer division.
        meanFps /= frames;

        meanMemory /= frames;

        try
        {
          // The casts truncate, so a rate of 59.9 is stored as 59.
          PerformanceMeasurementData.fps = (int)finalFps;
          PerformanceMeasurementData.maxFps = (int)maxFps;
          PerformanceMeasurementData.minFps = (int)minFps;
          PerformanceMeasurementData.meanFps = (int)meanFps;
          PerformanceMeasurementData.maxMemory = maxMemory;
          PerformanceMeasurementData.minMemory = minMemory;
          PerformanceMeasurementData.meanMemory = meanMemory;

          Tracking.TrackPerformance(PerformanceMeasurementData);
        }
        catch (Exception e)
        {
          GGLog.LogWarning("Performance Measurement Exception: " + e.Message, LogMessageType.Tracking);
        }

        PerformanceTrackingFinished.Dispatch(this);
      }

    }
  }
}
