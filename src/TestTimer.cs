/*
 * Timer that expires a given number of seconds after creation, measured in real time since
 * startup. It logs its message when TimerCall runs and cancels itself through TimeService.
 * ToString reports the name, end time and localized remaining duration.
 */
using UnityEngine;

namespace PELSALIA.AoK {
    using Core.Localization;

    public class TestTimer : ITimer {
        private readonly string message;
        public TestTimer(int seconds, string message) {
            this.message = message;
            EndTimeStamp = TimeUtil.RealTimeSinceStartup + seconds;

            Name = "Test Timer";
        }
        public void TimerCall() {
            Debug.Log($"Timer completed: {message}");
        }

        public void Cancel() {
            TimeService.CancelTimer(this);
        }


        public float EndTimeStamp { get; }

        public string Name { get; }


        public override string ToString() {
            return $"Name: {Name} - EndTimeStamp: {EndTimeStamp} - Remaining: {Localize.Duration(EndTimeStamp - TimeUtil.RealTimeSinceStartup, null)}";
        }
    }
}
