/*
 * Holds the shared client state for the dog: the premium treat counter and a cooldown timer that
 * fires when the doghouse is ready again. It updates the timer whenever the Doghouse
 * limited-action data changes, and it passes counter changes and dog events on to subscribers
 * through static events.
 */
using System;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    using Protobuf = PELSALIA.AoK.Generated.Protobuf;

    public static class DogService
    {
        public static event Action DogUsedSuccessfully;

        public static event Action DoghouseReady;

        public static event Action<int> PremiumDogTreatCounterChanged;

        /// <summary>
        /// Built in the static constructor with a start value of 0; OnDoghouseReady fires when it
        /// runs out.
        /// </summary>
        private static readonly DefaultTimer dogTimer;
        static DogService()
        {
            // Subscribing here means the timer follows limit updates as soon as the class is first
            // used.
            PlayerService.LimitedActionDataUpdated += OnLimitedActionDataUpdated;

            dogTimer = new DefaultTimer("Dog Cooldown", 0,OnDoghouseReady);
        }

        private static void OnLimitedActionDataUpdated(Protobuf.LimitedActionType type)
        {
            if (type == Protobuf.LimitedActionType.Doghouse)
            {
                var remainingTime = PlayerService.GetRemainingTimeToResetLimittedAction(type);
                // With 120 seconds left, the timer's end becomes RealTimeSinceStartup + 120; zero
                // or less means no cooldown, so the timer is cancelled.
                if (remainingTime > 0)
                {
                    dogTimer.UpdateEndTimeStamp(TimeUtil.RealTimeSinceStartup + remainingTime);
                }
                else
                {
                    TimeService.CancelTimer(dogTimer);
                }
            }
        }  

        private static int premiumTreatAvailableCounter;

        /// <summary>
        /// Adds a delta, which may be negative as in a rollback, and then reports the new total.
        /// </summary>
        public static void ChangeDogTreatCounter(int value)
        {
            premiumTreatAvailableCounter += value;
            PremiumDogTreatCounterChanged.Dispatch(premiumTreatAvailableCounter);
        }

        /// <summary>
        /// Replaces the counter with an absolute value, such as a total sent by the server.
        /// </summary>
        public static void SetDogTreatCounter(int value)
        {
            premiumTreatAvailableCounter = value;
            PremiumDogTreatCounterChanged.Dispatch(premiumTreatAvailableCounter);
        }

        public static int GetDogTreatCounter()
        {
            return premiumTreatAvailableCounter;
        }

        private static void OnDoghouseReady()
        {
            DoghouseReady.Dispatch();
        }

        public static void DogUsageSuccessful()
        {
            DogUsedSuccessfully.Dispatch();
        }
    }
}
