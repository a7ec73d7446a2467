/*
 * Keeps the current purchase point events in a static list and raises events when points change,
 * when the set is refreshed and when an event ends. Initialize replaces the list, dropping null
 * entries, then runs UpdateCurrentEvents, which recomputes ShortestUpdateTime, requests fresh
 * event info for events that started since they were built, and reports newly ended events. Ended
 * ids survive Initialize, so each end is reported once until ClearAllEvents empties both
 * collections.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK {
    public static class PurchasePointEventModel {
        private static readonly List<PurchasePointEventData> purchasePointEvents = new List<PurchasePointEventData>();
        /// <summary>
        /// Ids whose end was already raised; Initialize leaves this set as it is.
        /// </summary>
        private static readonly HashSet<int> alreadyFinishedPurchaseEvents = new HashSet<int>();

        public static void Initialize(IList<PurchasePointEventData> data) {            
            PurchasePointEventModel.purchasePointEvents.Clear();

            for(int i = 0; i < data.Count; ++i) {
                PurchasePointEventData eventData = data[i];
                if(eventData != null) {
                    PurchasePointEventModel.purchasePointEvents.Add(eventData);
                }
            }
            UpdateCurrentEvents();
        }

        /// <summary>
        /// Returns the first active event of the given type in list order, or null.
        /// </summary>
        public static PurchasePointEventData GetCurrentPurchasePointEvent(FarmEventsType type) {
            for(int i = 0; i < PurchasePointEventModel.purchasePointEvents.Count; i++) {
                PurchasePointEventData data = PurchasePointEventModel.purchasePointEvents[i];
                if(data.Type == type && data.IsActive) {
                    return data;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the internal list itself, so callers see every later change.
        /// </summary>
        public static List<PurchasePointEventData> GetAllPurchasePointEvents() {
            return PurchasePointEventModel.purchasePointEvents;
        }

        public static event Action<PurchasePointEventData> PurchasePointEventUpdated;
        public static event Action AllPurchasePointEventsUpdated;
        public static event Action<PurchasePointEventData> PurchasePointEventEnd;
        
        /// <summary>
        /// Holds float.MaxValue when no event is active or upcoming.
        /// </summary>
        public static float ShortestUpdateTime { get; private set;}
        
        /// <summary>
        /// Active events count their remaining running time, events neither active nor ended their
        /// time until start; ended events are skipped. Example: one active event with 120 left and
        /// one starting in 30 give 30.
        /// </summary>
        private static float GetShortestUpdateTime() {
            float minimal = float.MaxValue;
            for(int i=0; i < PurchasePointEventModel.purchasePointEvents.Count; ++i) {
                PurchasePointEventData eventData = PurchasePointEventModel.purchasePointEvents[i];
                if(eventData.IsActive) {
                    float runningEventTime = Mathf.Abs(eventData.RemainingRunningTime.RemainingTime);
                    if(runningEventTime < minimal) {
                        minimal = runningEventTime;
                    }
                } else if(!eventData.HasEnded && !eventData.IsActive) {
                    float startEventTime = Mathf.Abs(eventData.TimeUntilStart.RemainingTime);
                    if(startEventTime < minimal) {
                        minimal = startEventTime;
                    }
                }
            }
            return minimal;
        }
        
        private static void CheckFinishedCompetitions() {
            for(int i = 0; i < PurchasePointEventModel.purchasePointEvents.Count; ++i) {
                PurchasePointEventData data = PurchasePointEventModel.purchasePointEvents[i];
                // Tracking by Id makes each event's end raise PurchasePointEventEnd only once.
                if(data.HasEnded && !PurchasePointEventModel.alreadyFinishedPurchaseEvents.Contains(data.Id)) {
                    PurchasePointEventModel.alreadyFinishedPurchaseEvents.Add(data.Id);
                    PurchasePointEventEnd?.Dispatch(data);
                }
            }
        }
        
        // when purchase points is startet server needs to send the new value        
        private static void CheckNewCompetitions() {
            for(int i = 0; i < PurchasePointEventModel.purchasePointEvents.Count; ++i) {
                PurchasePointEventData data = PurchasePointEventModel.purchasePointEvents[i];
                // An event upcoming when built has HasBeenStarted false; once it is active, one
                // FarmEventInfoServerAction request goes out and the loop stops, so each call
                // sends at most one.
                if(data.IsActive && !data.HasBeenStarted) {
                    FarmEventInfoServerAction.Send(PlayerService.MyPlayerId, null, null);
                    return;
                }
            }
        }

        public static void UpdateCurrentEvents() {
            // The refresh steps run only with an active PurchasePoints event or any event with a
            // positive start countdown; otherwise ShortestUpdateTime keeps its last value and no
            // refresh event fires. Ended events are checked either way.
            if(PurchasePointEventModel.GetCurrentPurchasePointEvent(FarmEventsType.PurchasePoints) != null || PurchasePointEventModel.TryGetUpcomingPurchasePointEvent(out _)) {
                ShortestUpdateTime = GetShortestUpdateTime();
                CheckNewCompetitions();
                AllPurchasePointEventsUpdated?.Dispatch();
            } 
            CheckFinishedCompetitions();
        }
        
        /// <summary>
        /// Linear search by Id; the first match wins.
        /// </summary>
        private static bool TryGetPurchasePointEvent(int purchaseEventId, out PurchasePointEventData data) {
            for(int i = 0, localCount = PurchasePointEventModel.purchasePointEvents.Count; i < localCount; ++i) {
                PurchasePointEventData eventData = PurchasePointEventModel.purchasePointEvents[i];
                if(eventData.Id == purchaseEventId) {
                    data = eventData;
                    return true;
                }
            }
            data = null;
            return false;
        }
        
        [System.Diagnostics.Conditional("FORCE_LOGS")]
        private static void LogEvent(string reason, PurchasePointEventData eventData) {
        }
        
        public static void ClearAllEvents() {
            PurchasePointEventModel.purchasePointEvents.Clear();
            PurchasePointEventModel.alreadyFinishedPurchaseEvents.Clear();
        }
        
        /// <summary>
        /// An unknown id changes nothing and raises no event.
        /// </summary>
        public static void UpdatePoints(int purchasePointEventId, long newPoints) {
            if(TryGetPurchasePointEvent(purchasePointEventId, out PurchasePointEventData data)) {
                data.Points = newPoints;
                
                PurchasePointEventUpdated?.Dispatch(data);
            }
        }
        
        /// <summary>
        /// Picks the event of any type with the smallest positive time until start, keeping the
        /// earlier one on ties; started events have no positive countdown. Example: start times 0,
        /// 50 and 20 select the one at 20.
        /// </summary>
        public static bool TryGetUpcomingPurchasePointEvent(out PurchasePointEventData purchaseData) {
            float time = float.MaxValue;
            purchaseData = null;
            for(int i = 0; i < PurchasePointEventModel.purchasePointEvents.Count; i++) {
                PurchasePointEventData data = PurchasePointEventModel.purchasePointEvents[i];
                float eventStartTime = data.TimeUntilStart.RemainingTime;
                if(eventStartTime > 0 && eventStartTime < time) {
                    time = eventStartTime;
                    purchaseData = data;
                }
            }

            return purchaseData != null;
        }
    }
}
