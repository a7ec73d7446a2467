/*
 * Drives the timed side of tracking from Unity's frame loop, starting each schedule when Tracking
 * raises the matching static event. Every frame it feeds frame time to the active performance
 * trackers; about once a second it compares elapsed real time with serialized thresholds in
 * seconds for play time, post-tutorial time (reported both to Tracking and to AppsFlyerService)
 * and performance sampling. Each schedule walks its list with an index, reports at most one
 * threshold per check and stops at the end of the list. Pausing the app shifts the start times so
 * paused time is not counted while play-time tracking runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.SceneManagement;

namespace PELSALIA.AoK
{
    using UnityEngine;

    public class TrackingController : MonoBehaviour
    {
        /// <summary>
        /// Thresholds in seconds since play-time tracking started, in ascending order; each one
        /// crossed is reported once as a play-time game state.
        /// </summary>
        [SerializeField]
        private List<int> trackedMinutesInSeconds;

        [SerializeField]
        private List<int> performanceTrackedMinutesInSeconds;

        [SerializeField]
        private List<int> postTutorialTrackTime;

        /// <summary>
        /// Default thresholds of 30, 60 and 120 seconds, kept unless set in the inspector.
        /// </summary>
        [SerializeField]
        private List<int> postTutorialAppsFlyerTrackTime = new List<int>(){ 30, 60, 120 };
        private int lastMeasuredTime;
        private int lastMeasuredPerformance;
        private int lastMeasuredTutorial;
        private int lastMeasuredAppsFlyerTutorial;
        private float currentPlayTime;
        private float startTrackTime;
        private float currentPerformanceTime;
        private float performanceStartTrackTime;
        private float postTutorialTrackingStart;
        private float currentPostTutorialTrackingTime;
        private bool isTracking;
        private bool isMeasuring;
        private bool measurePerformance;
        private bool isTrackingPostTutorial;
        private bool isTrackingAppsFlyerPostTutorial;
        private float pausedTime;
        private List<PerformanceTracker> performanceTrackers;
        /// <summary>
        /// Interval in seconds between threshold checks.
        /// </summary>
        private const float fixedTimedUpdate = 1f;
        private float lastTimedUpdate;

        /// <summary>
        /// Start runs before the first Update, so the tracker list exists by the time Update reads
        /// it.
        /// </summary>
        private void Start()
        {
            Tracking.StartTrackingPlayTime += StartGameplayTracking;
            Tracking.TrackPerfromanceMeasurement += TrackPerformanceMeasurement;
            Tracking.StartPerfromanceMeasurement += StartTimedPerformanceTracking;
            Tracking.StartPostTutorialTracking += StartPostTutorialTracking;
            performanceTrackers = new List<PerformanceTracker>();
        }

        private void Update()
        {
            if (performanceTrackers.Count > 0)
            {
                Measure();
            }

            lastTimedUpdate += Time.deltaTime;

            if (lastTimedUpdate < fixedTimedUpdate)
            {
                return;
            }

            // Subtracting the interval keeps the remainder, e.g. 1.02 leaves 0.02; after a 3.5 s
            // frame 2.5 remains, so the following frames keep checking until it drops below 1.
            lastTimedUpdate -= 1;

            if (isTracking)
            {
                currentPlayTime = TimeUtil.RealTimeSinceStartup - startTrackTime;
                CheckPlayTime();
            }

            if (measurePerformance)
            {
                currentPerformanceTime = TimeUtil.RealTimeSinceStartup - performanceStartTrackTime;
                CheckPerformanceTime();
            }

            if (isTrackingPostTutorial)
            {
                currentPostTutorialTrackingTime = TimeUtil.RealTimeSinceStartup - postTutorialTrackingStart;
                CheckPostTutorial();
            }

            if (isTrackingAppsFlyerPostTutorial)
            {
                CheckAppsFlyerPostTutorial();
            }
        }

        private void CheckPlayTime()
        {
            if (currentPlayTime <= 0f)
            {
                return;
            }

            // Thresholds must be ascending: only one is reported per check, and a larger one waits
            // for a later check. With 60 and 300, playing 61 s reports "PLAY_TIME_1_MINUTE".
            if (currentPlayTime > trackedMinutesInSeconds[lastMeasuredTime])
            {
                var time = trackedMinutesInSeconds[lastMeasuredTime] / 60f;
                Tracking.TrackPlayedTime(GenerateGamestateName(time));
                lastMeasuredTime++;

                if (lastMeasuredTime == trackedMinutesInSeconds.Count)
                {
                    isTracking = false;
                }
            }
        }

        private void CheckPostTutorial()
        {
            if (currentPostTutorialTrackingTime > postTutorialTrackTime[lastMeasuredTutorial])
            {
                var time = postTutorialTrackTime[lastMeasuredTutorial] / 60f;
                Tracking.TrackPlayedTime(GenerateGamestateName(time, true));
                lastMeasuredTutorial++;

                if (lastMeasuredTutorial == postTutorialTrackTime.Count)
                {
                    isTrackingPostTutorial = false;
                }
            }
        }

        /// <summary>
        /// Uses the elapsed time computed in the post-tutorial block of Update, against its own
        /// threshold list.
        /// </summary>
        private void CheckAppsFlyerPostTutorial()
        {
            if (currentPostTutorialTrackingTime > postTutorialAppsFlyerTrackTime[lastMeasuredAppsFlyerTutorial])
            {
                var time = postTutorialAppsFlyerTrackTime[lastMeasuredAppsFlyerTutorial] / 60f;
                AppsFlyerService.TrackPostTutorialTime(GenerateGamestateName(time, true));
                lastMeasuredAppsFlyerTutorial++;

                if (lastMeasuredAppsFlyerTutorial == postTutorialAppsFlyerTrackTime.Count)
                {
                    isTrackingAppsFlyerPostTutorial = false;
                }
            }
        }

        private void CheckPerformanceTime()
        {
            if (currentPerformanceTime > performanceTrackedMinutesInSeconds[lastMeasuredPerformance])
            {
                var time = performanceTrackedMinutesInSeconds[lastMeasuredPerformance] / 60f;
                // E.g. 300 s in the MainFarm scene gives "MAINFARM_5_MINUTES"; in any other scene
                // "PLAY_TIME_5_MINUTES".
                var prefix = SceneManager.GetActiveScene().name == SceneType.MainFarm.ToString() ? "MAINFARM" : "PLAY_TIME";
                var trigger = time <= 1f ? $"{prefix}_{time}_MINUTE" : $"{prefix}_{time}_MINUTES";
                TrackPerformanceMeasurement(trigger);
                lastMeasuredPerformance++;

                if (lastMeasuredPerformance == performanceTrackedMinutesInSeconds.Count)
                {
                    measurePerformance = false;
                }
            }
        }

        /// <summary>
        /// Up to one minute the value uses "_" for the decimal point and a singular unit, e.g. 30 s
        /// gives "PLAY_TIME_0_5_MINUTE", or "PLAY_TIME_POST_TUT_0_5_MINUTE" after the tutorial;
        /// above one minute, 120 s gives "PLAY_TIME_2_MINUTES".
        /// </summary>
        private static string GenerateGamestateName(float timeInMinutes, bool isTutorial = false)
        {
            var name = timeInMinutes <= 1f
                ? $"PLAY_TIME_{(isTutorial ? "POST_TUT_" : string.Empty)}{timeInMinutes.ToString(CultureInfo.InvariantCulture).Replace(".", "_")}_MINUTE"
                : $"PLAY_TIME_{(isTutorial ? "POST_TUT_" : string.Empty)}{timeInMinutes}_MINUTES";

            return name;
        }

        private void StartGameplayTracking()
        {
            // Once any threshold has been reported, later starts are ignored, so the play-time
            // schedule runs at most once per component.
            if (isTracking || lastMeasuredTime > 0)
            {
                return;
            }

            isTracking = true;
            startTrackTime = TimeUtil.RealTimeSinceStartup;
        }

        private void StartTimedPerformanceTracking()
        {
            performanceStartTrackTime = TimeUtil.RealTimeSinceStartup;
            measurePerformance = true;
        }

        private void StartPostTutorialTracking()
        {
            isTrackingPostTutorial = true;
            isTrackingAppsFlyerPostTutorial = true;
            postTutorialTrackingStart = TimeUtil.RealTimeSinceStartup;
        }

        private void TrackPerformanceMeasurement(string trigger)
        {
            // Each trigger gets its own PerformanceTracker, built with the value 10 and updated
            // every frame by Measure until it raises PerformanceTrackingFinished.
            var performanceData = new PerformanceMeasurementData {perfromanceTrigger = trigger};

            var performanceTracker = new PerformanceTracker(performanceData, 10f);
            performanceTracker.PerformanceTrackingFinished += OnPerformanceTrackingFinished;
            performanceTrackers.Add(performanceTracker);
        }

        private void OnPerformanceTrackingFinished(PerformanceTracker performanceTracker)
        {
            // Unsubscribes and drops the tracker, which ends its per-frame updates.
            performanceTracker.PerformanceTrackingFinished -= OnPerformanceTrackingFinished;
            performanceTrackers.Remove(performanceTracker);
        }

        /// <summary>
        /// Acts only while play-time tracking runs; then the pause length is added to all three
        /// start times so none of the schedules count paused time. A negative length is logged and
        /// nothing is shifted.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (!isTracking)
            {
                return;
            }

            if (pause)
            {
                pausedTime = TimeUtil.RealTimeSinceStartup;
            }
            else
            {
                var pausedDuration = TimeUtil.RealTimeSinceStartup - pausedTime;

                if (pausedDuration >= 0)
                {
                    startTrackTime += pausedDuration;
                    performanceStartTrackTime += pausedDuration;
                    postTutorialTrackingStart += pausedDuration;
                }
                else
                {
                    GGLog.LogWarning("Negative time [" + pausedDuration + " s)", LogMessageType.Tracking);
                }
            }
        }

        private void Measure()
        {
            for (var i = 0; i < performanceTrackers.Count; i++)
            {
                // Unscaled time, so time-scale changes do not affect the sample.
                performanceTrackers[i].UpdateData(Time.unscaledDeltaTime);
            }
        }
    }
}
