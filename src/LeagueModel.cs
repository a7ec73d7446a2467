using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using UnityEngine;

namespace PELSALIA.AoK
{
    public static class LeagueModel
    {
        private static readonly List<LeagueEventData> leagueEvents = new List<LeagueEventData>();
        private static readonly HashSet<int> alreadyFinishedLeagueEvents = new HashSet<int>();

        public static event System.Action<LeagueEventData> LeagueEventUpdated;
        public static event System.Action AllLeagueEventsUpdated;
        public static event System.Action<LeagueEventData> LeagueEventEnd;
        public static event System.Action<LeagueRankingContentProperties> RankingPropertiesChanged;
        public static float ShortestUpdateTime { get; private set; }
        
        public static void Initialize(IList<LeagueEventData> data)
        {
            leagueEvents.Clear();

            for (int i = 0; i < data.Count; i++)
            {
                LeagueEventData leagueEventData = data[i];
                if (leagueEventData != null)
                {
                    leagueEvents.Add(leagueEventData);
                }
            }

            UpdateCurrentCompetitions();
        }

        public static void SetNewRankingProperties(LeagueRankingContentProperties newProps)
        {
            RankingPropertiesChanged.Dispatch(newProps);
        }

        public static LeagueEventData GetCurrentLeagueEvent(FarmEventsType type)
        {
            for (int i = 0; i < leagueEvents.Count; i++)
            {
                LeagueEventData leagueEventData = leagueEvents[i];
                if (leagueEventData.Type != type)
                {
                    continue;
                }

                if (leagueEventData.IsActive)
                {
                    return leagueEventData;
                }
            }

            return null;
        }

        public static FarmEventsType GetCurrentFarmEventsType()
        {
            foreach (var val in leagueEvents)
            {
                if (val.IsActive)
                {
                    return val.Type;
                }
            }

            return FarmEventsType.None;
        }

        public static List<LeagueEventData> GetAllLeagueEvents()
        {
            return leagueEvents;
        }

        public static LeagueEventData GetLeagueEvent(int eventInstanceId)
        {
            int count = leagueEvents.Count;
            for (int i = 0; i < count; i++)
            {
                LeagueEventData leagueEventData = leagueEvents[i];
                if (leagueEventData.Id == eventInstanceId)
                {
                    return leagueEventData;
                }
            }

            return null;
        }

        private static float GetShortestUpdateTime()
        {
            float shortestStartDuration = float.MaxValue;
            for (int i = 0; i < leagueEvents.Count; i++)
            {
                LeagueEventData leagueEventData = leagueEvents[i];
                if (leagueEventData.IsActive)
                {
                    float timeUntilEnd = Mathf.Abs(leagueEventData.RemainingRunningTime.RemainingTime);
                    if (timeUntilEnd < shortestStartDuration)
                    {
                        shortestStartDuration = timeUntilEnd;
                    }
                }
                else if (!leagueEventData.HasEnded) // Event is inactive and hasn't ended
                {
                    float timeUntilActive = Mathf.Abs(leagueEventData.TimeUntilStart.RemainingTime);
                    if (timeUntilActive < shortestStartDuration)
                    {
                        shortestStartDuration = timeUntilActive;
                    }
                }
            }

            return shortestStartDuration;
        }

        private static void CheckFinishedCompetitions()
        {
            for (int i = 0; i < leagueEvents.Count; i++)
            {
                LeagueEventData leagueEvent = leagueEvents[i];
                if (leagueEvent.HasEnded && !alreadyFinishedLeagueEvents.Contains(leagueEvent.Id))
                {
                    alreadyFinishedLeagueEvents.Add(leagueEvent.Id);
                    LeagueEventEnd.Dispatch(leagueEvent);
                }
            }
        }

        /// <summary>
        /// When a league event has just been started, request new all events from the server
        /// This is required because we might not have any information about the upcoming league event
        /// </summary>
        private static void CheckNewCompetitions()
        {
            for (int i = 0; i < leagueEvents.Count; i++)
            {
                LeagueEventData leagueEvent = leagueEvents[i];
                if (leagueEvent.IsActive && !leagueEvent.HasBeenStarted)
                {
                    FarmEventInfoServerAction.Send(PlayerService.MyPlayerId, null, null);
                    return;
                }
            }
        }

        public static void UpdateCurrentCompetitions()
        {
            ShortestUpdateTime = GetShortestUpdateTime();
            CheckFinishedCompetitions();
            CheckNewCompetitions();

            AllLeagueEventsUpdated.Dispatch();

#if FORCE_LOGS
            for (int i = 0; i < leagueEvents.Count; i++)
            {
                Debug.Log(leagueEvents[i]);
            }
#endif
        }

        private static bool TryGetLeagueEvent(int leagueEventId, out LeagueEventData data)
        {
            int count = leagueEvents.Count;
            for (int i = 0; i < count; i++)
            {
                LeagueEventData leagueEventData = leagueEvents[i];
                if (leagueEventData.Id == leagueEventId)
                {
                    data = leagueEventData;
                    return true;
                }
            }

            data = null;
            return false;
        }

        [System.Diagnostics.Conditional("FORCE_LOGS")]
        private static void LogEvent(string reason, LeagueEventData eventData)
        {
        }

        public static void ClearAllEvents()
        {
            leagueEvents.Clear();
            alreadyFinishedLeagueEvents.Clear();
        }

        public static void UpdatePoints(int leagueEventId, long newPoints)
        {
            if (TryGetLeagueEvent(leagueEventId, out LeagueEventData eventData))
            {
                eventData.Points = newPoints;
                LeagueEventUpdated.Dispatch(eventData);
            }
        }
    }
}
