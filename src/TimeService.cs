/*
 * Central scheduler driven by a single persistent TimeService GameObject. It calls IUpdate objects
 * every frame, every second or every minute, and fires ITimer objects once
 * TimeUtil.RealTimeSinceStartup reaches their EndTimeStamp. Timers live in one list whose first
 * entry, mirrored in nextTimerObject, is kept as the earliest; the other entries stay unsorted
 * until the head leaves and the list is re-sorted. DefaultTimer and GenericTimer reschedule
 * through UpdateScheduledTimer when their end time changes, and cancel through CancelTimer. Timers
 * are checked only on the once-per-second tick, so a callback can run about a second, or one long
 * frame, after its time.
 */
namespace PELSALIA.AoK
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using UnityEngine;

    public interface ITimer
    {
        /// <summary>
        /// Absolute due time in seconds, on the TimeUtil.RealTimeSinceStartup clock.
        /// </summary>
        float EndTimeStamp { get; }
        string Name { get; }

        void TimerCall();
        void Cancel();
    }

    public class DefaultTimer : ITimer
    {
        private Action Callback;

        /// <summary>
        /// EndTimeStamp stays 0 and no callback is set until UpdateEndTimeStamp and UpdateCallback
        /// supply them.
        /// </summary>
        public DefaultTimer(string name)
        {
            Name = name;
        }

        public DefaultTimer(string name, float endTimeStamp, Action callback)
        {
            EndTimeStamp = endTimeStamp;
            Callback = callback;
            Name = name;
        }

        public float EndTimeStamp { get; private set; }
        public string Name { get; }

        public void TimerCall()
        {
            Callback.Dispatch();
        }

        /// <summary>
        /// Goes through UpdateScheduledTimer, which cancels and then schedules. Because cancelling
        /// an absent timer does nothing, this also schedules a timer that was not scheduled yet.
        /// </summary>
        public void UpdateEndTimeStamp(float newEndTime)
        {
            EndTimeStamp = newEndTime;
            TimeService.UpdateScheduledTimer(this);
        }

        /// <summary>
        /// Swapping the callback leaves the schedule untouched; the new callback runs when the
        /// timer fires.
        /// </summary>
        public void UpdateCallback(Action callback)
        {
            Callback = callback;
        }

        public void Cancel()
        {
            TimeService.CancelTimer(this);
        }

        public override string ToString()
        {
            // Remaining turns negative once the timer is overdue.
            return string.Format("Name: {0} - EndTimeStamp: {1} - Remaining: {2}", Name, EndTimeStamp,
                Core.Localization.Localize.Duration(EndTimeStamp - TimeUtil.RealTimeSinceStartup));
        }
    }


    public interface IUpdate
    {
        void UpdateCall();
    }

    public class DefaultUpdateObject : IUpdate
    {
        private readonly Action Callback;

        public DefaultUpdateObject(Action callback)
        {
            Callback = callback;
        }

        public void UpdateCall()
        {
            Callback.Dispatch();
        }
    }

    public class GenericTimer<T> : ITimer
    {
        private Action<T> Callback;
        private T Parameter;

        public GenericTimer(string name, float endTimeStamp, Action<T> callback, T parameter = default)
        {
            EndTimeStamp = endTimeStamp;
            Callback = callback;
            Name = name;
            Parameter = parameter;
        }

        public float EndTimeStamp { get; private set; }
        public string Name { get; }

        public void TimerCall()
        {
            Callback.Dispatch(Parameter);
        }

        public void UpdateEndTimeStamp(float newEndTime)
        {
            EndTimeStamp = newEndTime;
            TimeService.UpdateScheduledTimer(this);
        }

        public void UpdateCallback(Action<T> callback)
        {
            Callback = callback;
        }

        /// <summary>
        /// The parameter is read when the timer fires, so a change made before then reaches the
        /// callback.
        /// </summary>
        public void UpdateParameter(T parameter)
        {
            Parameter = parameter;
        }

        public T GetParameter()
        {
            return Parameter;
        }

        public void Cancel()
        {
            TimeService.CancelTimer(this);
        }

        public override string ToString()
        {
            return string.Format("Name: {0} - EndTimeStamp: {1} - Remaining: {2} - Parameter[{3}: {4}]", Name,
                EndTimeStamp, Core.Localization.Localize.Duration(EndTimeStamp - TimeUtil.RealTimeSinceStartup),
                typeof(T), Parameter.ToString());
        }
    }

    public class TimeService : MonoBehaviour
    {
        /// <summary>
        /// Lets Initialize create only one container object.
        /// </summary>
        private static GameObject containerInstance = null;

        private static readonly List<IUpdate> everyUpdateList = new List<IUpdate>();
        private static readonly List<IUpdate> everySecondList = new List<IUpdate>();
        private static readonly List<IUpdate> everyMinuteList = new List<IUpdate>();

        /// <summary>
        /// Unsorted except for index 0, which holds nextTimerObject, the earliest timer.
        /// </summary>
        private static readonly List<ITimer> timers = new List<ITimer>();
        private static ITimer nextTimerObject;

        /// <summary>
        /// These accumulators live on the one component that Initialize adds.
        /// </summary>
        private float passedTimeForSecondUpdate;
        private float passedTimeForMinuteUpdate;

        /// <summary>
        /// Runs on first use of the type, so any static call has the container set up before it
        /// touches the lists.
        /// </summary>
        static TimeService()
        {
            if (containerInstance == null)
            {
                Initialize();
            }
        }

        public static void Initialize()
        {
            if (containerInstance == null)
            {
                containerInstance = new GameObject("TimeService");
                containerInstance.AddComponent<TimeService>();

                // Keeps the container, and with it all registered updates and timers, running
                // across scene loads.
                DontDestroyOnLoad(containerInstance);
            }
        }

        private void Update()
        {
            passedTimeForSecondUpdate += Time.deltaTime;

            if (everyUpdateList.Count > 0)
            {
                // Count is re-read on every pass, so an object registered during a callback runs
                // in the same frame.
                for (int i = 0; i < everyUpdateList.Count; i++)
                {
                    everyUpdateList[i].UpdateCall();
                }
            }

            // A tick starts once 1 s has built up. The accumulator then resets to 0 instead of
            // subtracting, so overshoot is lost: 0.016 s frames reach 1.008 s after 63 frames, and
            // the extra 0.008 s is dropped.
            if (passedTimeForSecondUpdate >= 1)
            {
                // The minute counter adds each tick's full accumulated time, so a 1.2 s tick
                // counts as 1.2 toward 60. Minute callbacks run before the second callbacks of the
                // same tick.
                passedTimeForMinuteUpdate += passedTimeForSecondUpdate;
                if (passedTimeForMinuteUpdate >= 60)
                {
                    passedTimeForMinuteUpdate = 0;
                    for (int i = 0; i < everyMinuteList.Count; i++)
                    {
                        everyMinuteList[i].UpdateCall();
                    }
                }

                passedTimeForSecondUpdate = 0;
                for (int i = 0; i < everySecondList.Count; i++)
                {
                    everySecondList[i].UpdateCall();
                }

                if (nextTimerObject != null)
                {
                    CheckTimer();
                }
            }
        }

        private static void CheckTimer()
        {
            if (nextTimerObject == null)
            {
                timers.RemoveAt(0);
                if (timers.Count > 0)
                {
                    nextTimerObject = timers[0];
                    CheckTimer();
                }
                else
                {
                    nextTimerObject = null;
                }
            }
            else
            {
                // Only the head needs checking: it is the earliest timer, so nothing else can be
                // due while it is not.
                if (nextTimerObject.EndTimeStamp <= TimeUtil.RealTimeSinceStartup)
                {
                    // The timer leaves the list and re-sorting restores the head invariant before
                    // its callback runs, so the callback can schedule or cancel timers. The
                    // recursion then fires every other timer that is already due.
                    var firedTimer = nextTimerObject;
                    timers.RemoveAt(0);
                    if (timers.Count > 0)
                    {
                        timers.Sort(TimerComparer);
                        nextTimerObject = timers[0];
                    }
                    else
                    {
                        nextTimerObject = null;
                    }

                    firedTimer.TimerCall();
                    if (nextTimerObject != null)
                    {
                        CheckTimer();
                    }
                }
            }
        }

        /// <summary>
        /// List.Add has no duplicate check, so registering one object twice makes it run twice per
        /// interval.
        /// </summary>
        public static void AddUpdateCall(IUpdate objectToUpdate, UpdateIntervall intervall = UpdateIntervall.EveryUpdate)
        {
            switch (intervall)
            {
                case UpdateIntervall.EveryUpdate:
                    everyUpdateList.Add(objectToUpdate);
                    break;
                case UpdateIntervall.EverySecond:
                    everySecondList.Add(objectToUpdate);
                    break;
                case UpdateIntervall.EveryMinute:
                    everyMinuteList.Add(objectToUpdate);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("intervall", intervall, null);
            }
        }

        /// <summary>
        /// The interval must match the one used at registration. List.Remove drops only the first
        /// matching entry and ignores an absent object.
        /// </summary>
        public static void RemoveUpdateCall(IUpdate objectToUpdate, UpdateIntervall intervall = UpdateIntervall.EveryUpdate)
        {
            switch (intervall)
            {
                case UpdateIntervall.EveryUpdate:
                    everyUpdateList.Remove(objectToUpdate);
                    break;
                case UpdateIntervall.EverySecond:
                    everySecondList.Remove(objectToUpdate);
                    break;
                case UpdateIntervall.EveryMinute:
                    everyMinuteList.Remove(objectToUpdate);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("intervall", intervall, null);
            }
        }


        /// <summary>
        /// Keeps the head invariant without sorting: an earlier timer takes index 0 and the old
        /// head moves to the end. For example, with a head at 10 s, adding 5 s turns [10, 30] into
        /// [5, 30, 10]. A timer with an equal end time goes to the end and fires after the current
        /// head. Null is ignored.
        /// </summary>
        public static void ScheduleTimer(ITimer timedObject)
        {
            if (timedObject == null)
            {
                return;
            }

            if (nextTimerObject == null)
            {
                nextTimerObject = timedObject;
                timers.Add(timedObject);
            }
            else
            {
                if (timedObject.EndTimeStamp < nextTimerObject.EndTimeStamp)
                {
                    timers.Add(nextTimerObject);
                    nextTimerObject = timedObject;
                    timers[0] = timedObject;
                }
                else
                {
                    timers.Add(timedObject);
                }
            }
        }

        public static void UpdateScheduledTimer(ITimer timedObject)
        {
            CancelTimer(timedObject);
            ScheduleTimer(timedObject);
        }

        /// <summary>
        /// Removing a timer that is not the head needs no sort, since the head stays earliest.
        /// Removing the head re-sorts the rest and promotes the new first entry. Cancelling an
        /// unscheduled timer changes nothing.
        /// </summary>
        public static void CancelTimer(ITimer timedObject)
        {
            timers.Remove(timedObject);

            if (nextTimerObject == timedObject)
            {
                if (timers.Count > 0)
                {
                    timers.Sort(TimerComparer);
                    nextTimerObject = timers[0];
                }
                else
                {
                    nextTimerObject = null;
                }
            }
        }

        /// <summary>
        /// Orders timers by ascending EndTimeStamp and places null entries first.
        /// </summary>
        private static int TimerComparer(ITimer timer1, ITimer timer2)
        {
            if (timer1 == null)
            {
                return -1;
            }

            if (timer2 == null)
            {
                return 1;
            }

            return timer1.EndTimeStamp.CompareTo(timer2.EndTimeStamp);
        }

        public static void PrintToConsole()
        {
            var printOut = new StringBuilder("TimeService Print Out");

            float time = TimeUtil.RealTimeSinceStartup;

            printOut.AppendLine("Timers: ");
            // Entries are listed in list order, where only index 0 is sure to be the earliest.
            for (int i = 0; i < timers.Count; i++)
            {
                var timer = timers[i];
                printOut.AppendLine(string.Format("Index: {0} - {1}", i, timer.ToString()));
            }

            if (nextTimerObject != null)
            {
                printOut.AppendLine("Next timer call in: " + (nextTimerObject.EndTimeStamp - time) + " s");
            }
            else
            {
                printOut.AppendLine("No timers are running");
            }

            printOut.AppendLine("-----------------------");

            printOut.AppendLine("Update Calls (every update): " + (everyUpdateList.Count));
            printOut.AppendLine("Update Calls (every second): " + (everySecondList.Count));
            printOut.AppendLine("Update Calls (every minute): " + (everyMinuteList.Count));
        }
    }
}
