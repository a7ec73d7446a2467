/*
 * Keeps a list of timed events and one timer that fires whenever the current or next event changes
 * state. SetData stores the list, logs null entries when FORCE_LOGS is defined, and schedules the
 * timer. The timer targets either the end of the running event or the start of the nearest
 * upcoming one. When the timer fires, it reschedules the same way. If nothing is left, it asks the
 * server for a fresh event set. Both paths dispatch EventsUpdated afterwards, so listeners can
 * query the getters again.
 */
using System.Diagnostics;
using PELSALIA.AoK.Generated.Protobuf;
using Debug = UnityEngine.Debug;

namespace PELSALIA.AoK
{
    public class FarmEvents<T> where T : IFarmEventTime
    {
        public event System.Action EventsUpdated;

        private System.Collections.Generic.IList<T> Values;

        private readonly DefaultTimer updateTimer;

        public FarmEvents(string timerName)
        {
            // The timer is created with end time 0 and is not scheduled until UpdateTimer runs.
            this.updateTimer = new DefaultTimer(timerName, 0, OnTimerCompleted);
        }

        #region setter

        public void SetData(System.Collections.Generic.IList<T> values, LogMessageType logMessageType)
        {
            // The list is stored by reference, so later changes the caller makes to it are seen by
            // every getter.
            Values = values;
            Debug(Values, logMessageType);
            UpdateTimer();
        }

        #endregion

        #region getter

        /// <summary>
        /// An event is current when its start countdown is complete and its running time is not.
        /// The first such event in list order wins.
        /// </summary>
        public bool TryGetCurrentEvent(out T value)
        {
            int length = GetLength();

            if (length > 0)
            {
                for (int i = 0; i < length; i++)
                {
                    value = Values[i];
                    var running = value.RemainingRunningTime;
                    if (value.TimeUntilStart.IsComplete && !running.IsComplete)
                    {
                        return true;
                    }
                }
            }

            value = default;
            return false;
        }


        /// <summary>
        /// This picks the event with the smallest positive time until start. For remaining times
        /// 30, 0 and 12 it returns the one at 12. Events at 0 or below have already started and are
        /// skipped. On a tie, the earlier entry stays.
        /// </summary>
        public bool TryGetUpcomingEvent(out T upcomingEvent)
        {
            upcomingEvent = default;

            int length = GetLength();

            if (length > 0)
            {
                float minTimeUntilStart = System.Single.MaxValue;

                for (int i = 0; i < length; i++)
                {
                    T value = Values[i];

                    float timeToStart = value.TimeUntilStart.RemainingTime;

                    if (timeToStart > 0)
                    {
                        if (timeToStart < minTimeUntilStart)
                        {
                            minTimeUntilStart = timeToStart;
                            upcomingEvent = value;
                        }
                    }
                }
            }

            return !ReferenceEquals(upcomingEvent, null);
        }

        private int GetLength()
        {
            // A list that was never set, or is null, counts as empty.
            return Values?.Count ?? 0;
        }

        /// <summary>
        /// This returns false only when no list was given or a null list was given. An empty list
        /// returns true.
        /// </summary>
        public bool TryGetEvents(out System.Collections.Generic.IList<T> values)
        {
            values = Values;
            return !ReferenceEquals(values, null);
        }

        /// <summary>
        /// Returns default(T) when no event is running.
        /// </summary>
        public T GetCurrentEvent()
        {
            TryGetCurrentEvent(out T value);
            return value;
        }

        #endregion

        #region EventDispatcher

        private void UpdateTimer()
        {
            // A running event takes priority. With now at 100 and 50 remaining, the timer ends at
            // 150.
            if (TryGetCurrentEvent(out T values))
            {
                updateTimer.UpdateEndTimeStamp(TimeUtil.RealTimeSinceStartup + values.RemainingRunningTime.RemainingTime);
                TimeService.UpdateScheduledTimer(updateTimer);
            }
            else if (TryGetUpcomingEvent(out values))
            {
                updateTimer.UpdateEndTimeStamp((TimeUtil.RealTimeSinceStartup + values.TimeUntilStart.RemainingTime));
                TimeService.UpdateScheduledTimer(updateTimer);
            }
            else
            {
                // With no current or upcoming event, the timer is cancelled and nothing fires
                // again until SetData is called.
                TimeService.CancelTimer(updateTimer);
            }

            EventsUpdated.Dispatch();
        }

        /// <summary>
        /// This matches UpdateTimer except in the last branch, where a server request replaces the
        /// cancel.
        /// </summary>
        private void OnTimerCompleted()
        {
            if (TryGetCurrentEvent(out T value))
            {
                updateTimer.UpdateEndTimeStamp(TimeUtil.RealTimeSinceStartup + value.RemainingRunningTime.RemainingTime);
                TimeService.UpdateScheduledTimer(updateTimer);
            }
            else if (TryGetUpcomingEvent(out value))
            {
                updateTimer.UpdateEndTimeStamp((TimeUtil.RealTimeSinceStartup + value.TimeUntilStart.RemainingTime));
                TimeService.UpdateScheduledTimer(updateTimer);
            }
            else
            {
                // next info not yet available from server shortly after finishing the current event. we need to request a fresh event build from the server.
                FarmEventInfoServerAction.Send(PlayerService.MyPlayerId, null, null);
            }

            EventsUpdated.Dispatch();
        }

        #endregion

        #region Debug

        /// <summary>
        /// Debug method to report empty entries in the event data passed to SetData()
        /// </summary>
        /// <param name="data">list of event data that is emitted in SetData</param>
        /// <param name="logMessageType"></param>
        [Conditional("FORCE_LOGS")]
        private static void Debug(System.Collections.Generic.IList<T> data, LogMessageType logMessageType)
        {
            if (ReferenceEquals(data, null))
            {
                return;
            }

            // Only null entries are logged. Non-null entries skip to the next index.
            for (int i = 0; i < data.Count; i++)
            {
                if (!ReferenceEquals(data[i], null))
                {
                    continue;
                }

                GGLog.LogWarning($"Added empty event data: {data[i]}", logMessageType);
            }
        }

        #endregion
    }
}
