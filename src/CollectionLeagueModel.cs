using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Stores <see cref="LeagueEventData"/>.
    /// </summary>
    public static class CollectionLeagueModel
    {
        /// <summary>
        /// Event indicates change for all league event data. Dispatched when league data is set or time goes by.
        /// </summary>
        public static event Action AllLeagueEventsUpdated;

        /// <summary>
        /// Event is raised when a league event ends. This event is raised a maximum of one time per league event.
        /// </summary>
        public static event Action<LeagueEventData> LeagueEventEnd;

        /// <summary>
        /// Holds only non-null entries; Initialize replaces the whole list each time.
        /// </summary>
        private static readonly List<LeagueEventData> leagueEvents = new List<LeagueEventData>();
        /// <summary>
        /// Ids whose end has already been dispatched, so LeagueEventEnd fires at most once per id
        /// until ClearAllEvents empties the set. Initialize keeps it, so a re-sent ended event does
        /// not fire again.
        /// </summary>
        private static readonly HashSet<int> alreadyFinishedLeagueEvents = new HashSet<int>();

        /// <summary>
        /// The time of the next league event state change (i.e. event starts or ends)
        /// </summary>
        public static float ShortestUpdateTime { get; private set; }

        /// <summary>
        /// Initializes the model with a full set of <see cref="LeagueEventData"/>.
        /// </summary>
        /// <param name="data">The event data.</param>
        public static void Initialize(IList<LeagueEventData> data)
        {
            // Null entries in the incoming data are skipped, so every stored event can be read
            // without a null check.
            leagueEvents.Clear();
            for (int i = 0; i < data.Count; i++)
            {
                LeagueEventData eventData = data[i];
                if (eventData == null)
                {
                    continue;
                }

                leagueEvents.Add(eventData);
            }

            // Runs the full check right away so a newly loaded set that already contains ended or
            // newly started events is handled before the next timer tick.
            UpdateCurrentCompetitions();
        }

        /// <summary>
        /// Called by <see cref="CollectionLeagueService"/> to check if a competition has finished.
        /// </summary>
        public static void UpdateCurrentCompetitions()
        {
            // Computed before the checks so that listeners of AllLeagueEventsUpdated, including
            // the service timer, see the new interval.
            ShortestUpdateTime = GetShortestUpdateTime();

            CheckFinishedCompetitions();
            CheckNewCompetitions();

            // Dispatched on every update, even when no event changed state.
            AllLeagueEventsUpdated.Dispatch();
        }

        private static void CheckFinishedCompetitions()
        {
            for (int i = 0; i < leagueEvents.Count; i++)
            {
                LeagueEventData leagueEven = leagueEvents[i];
                // Ended events stay in the list, so without the id set this would dispatch again
                // on every later update.
                if (leagueEven.HasEnded && !alreadyFinishedLeagueEvents.Contains(leagueEven.Id))
                {
                    alreadyFinishedLeagueEvents.Add(leagueEven.Id); // make sure dispatch is called ONCE!
                    LeagueEventEnd.Dispatch(leagueEven);
                }
            }
        }

        private static void CheckNewCompetitions()
        {
            for (int i = 0; i < leagueEvents.Count; i++)
            {
                LeagueEventData leagueEvent = leagueEvents[i];
                // Active by time but not yet started per server data: one server request is enough
                // to refresh all farm events, so the loop stops at the first match.
                if (leagueEvent.IsActive && !leagueEvent.HasBeenStarted)
                {
                    // indicates that an event has started on this client, but the server has not updated the farm events
                    FarmEventInfoServerAction.Send(PlayerService.MyPlayerId, null, null);
                    break;
                }
            }
        }

        /// <summary>
        /// Returns seconds until the nearest start or end among events that have not ended. It
        /// returns float.MaxValue when there are none, e.g. an empty list. Example: one event
        /// running with 30 s left and one starting in 12 s gives 12.
        /// </summary>
        private static float GetShortestUpdateTime()
        {
            float shortestTime = float.MaxValue;
            for (int i = 0; i < leagueEvents.Count; i++)
            {
                LeagueEventData leagueEvent = leagueEvents[i];
                if (leagueEvent.IsActive)
                {
                    // Mathf.Abs turns a slightly overdue negative remaining time into a positive
                    // interval instead of a timestamp in the past.
                    float abs = Mathf.Abs(leagueEvent.RemainingRunningTime.RemainingTime);
                    if (abs < shortestTime)
                    {
                        shortestTime = abs;
                    }
                }
                else if (!leagueEvent.HasEnded && !leagueEvent.IsActive)
                {
                    float abs = Mathf.Abs(leagueEvent.TimeUntilStart.RemainingTime);
                    if (abs < shortestTime)
                    {
                        shortestTime = abs;
                    }
                }
            }

            return shortestTime;
        }

        /// <summary>
        /// Gets all Leagues which were started and are currently running.
        /// </summary>
        /// <returns></returns>
        public static List<LeagueEventData> GetRunningLeagues()
        {
            List<LeagueEventData> runningLeagues = new List<LeagueEventData>();

            for (int i = 0; i < leagueEvents.Count; i++)
            {
                LeagueEventData leagueEventData = leagueEvents[i];

                // Requires both flags; an event that is active only by the clock but not yet
                // confirmed as started is left out.
                if (leagueEventData.HasBeenStarted && leagueEventData.IsActive)
                {
                    runningLeagues.Add(leagueEventData);
                }
            }

            return runningLeagues;
        }

        /// <summary>
        /// Calls are removed from builds that do not define FORCE_LOGS.
        /// </summary>
        [System.Diagnostics.Conditional("FORCE_LOGS")]
        private static void LogEvent(string reason, LeagueEventData eventData)
        {
        }

        ///<summary>
        /// Clear all <see cref="LeagueEventData"/>.
        /// </summary>
        public static void ClearAllEvents()
        {
            leagueEvents.Clear();
            alreadyFinishedLeagueEvents.Clear();
        }

        /// <summary>
        /// Returns the first active event of that type in list order, or null when none is active.
        /// </summary>
        public static LeagueEventData GetCurrentLeagueEvent(FarmEventsType type)
        {
            for (int i = 0; i < leagueEvents.Count; i++)
            {
                LeagueEventData leagueEventData = leagueEvents[i];
                if (leagueEventData.Type == type && leagueEventData.IsActive)
                {
                    return leagueEventData;
                }
            }

            return null;
        }

        public static IList<LeagueEventData> GetAllLeagueEvents()
        {
            // Returns the internal list itself, so callers can see later changes and must not
            // modify it.
            return leagueEvents;
        }
    }
}
