/*
 * Static facade over LeagueModel. It forwards the model's events to its own subscribers and adds
 * side effects: it reschedules one update timer, closes the league dialog when an event ends, and
 * tracks whether co-op points may be stale. It also answers restriction and reward queries. The
 * static constructor wires the model, clear-data and resume events and creates a timer whose
 * callback is UpdateCompetition. Each recomputation then fires AllLeagueEventsUpdated, which moves
 * the timer to the next start or end, forming a loop. LeagueEventTapped marks the active event
 * seen and opens the dialog.
 */
using System.Collections.Generic;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
    public static class LeagueService
    {
        private static readonly DefaultTimer updateTimer;

        static LeagueService()
        {
            LeagueModel.LeagueEventUpdated += OnLeagueEventUpdated;
            LeagueModel.AllLeagueEventsUpdated += OnAllLeagueEventsUpdated;
            LeagueModel.LeagueEventEnd += OnLeagueEventEnd;
            LeagueModel.RankingPropertiesChanged += OnRankingPropertiesChanged;
            FarmService.ClearAllData += OnClearAllData;
            UnityEventHook.Resumed += OnResumed;

            // Timer firing calls UpdateCompetition, the model recomputes and dispatches
            // AllLeagueEventsUpdated, and OnAllLeagueEventsUpdated sets the next end time.
            updateTimer = new DefaultTimer("League Event", 0, UpdateCompetition);
        }

        /// <summary>
        /// This is set true on resume, on every full update and on a data clear. It is cleared only
        /// when a co-op points update arrives.
        /// </summary>
        public static bool CoopLeaguePointsMaybeOutdated = false;

        private static void OnResumed(float obj)
        {
            CoopLeaguePointsMaybeOutdated = true;
        }

        public static event System.Action<LeagueEventData> LeagueEventUpdated;
        public static event System.Action AllLeagueEventsUpdated;
        public static event System.Action<LeagueEventData> LeagueEventEnd;
        public static event System.Action<LeagueRankingContentProperties> RankingPropertiesChanged;
        public static event System.Action<FarmEventsType> SeenLeagueEventChanged;

        public static void Initialize(IList<LeagueEventData> data)
        {
            LeagueModel.Initialize(data);
        }

        private static void OnLeagueEventUpdated(LeagueEventData data)
        {
            // Every points update recomputes competitions first, so AllLeagueEventsUpdated reaches
            // subscribers before this event's LeagueEventUpdated.
            UpdateCompetition();

            if (data.Type == FarmEventsType.CoopPoints)
            {
                CoopLeaguePointsMaybeOutdated = false;
            }

            LeagueEventUpdated.Dispatch(data);
        }

        private static void OnAllLeagueEventsUpdated()
        {
            // When no event is active or pending, the model reports float.MaxValue, so the end
            // time lies far beyond any real time.
            updateTimer.UpdateEndTimeStamp(TimeUtil.RealTimeSinceStartup + LeagueModel.ShortestUpdateTime);
            CoopLeaguePointsMaybeOutdated = true;
            AllLeagueEventsUpdated.Dispatch();
        }

        private static void OnLeagueEventEnd(LeagueEventData data)
        {
            UIService.CloseDialog(ScreenIdentifierType.LeagueDialogIdentifier);
            LeagueEventEnd.Dispatch(data);
        }

        private static void OnRankingPropertiesChanged(LeagueRankingContentProperties newProps)
        {
            RankingPropertiesChanged.Dispatch(newProps);
        }

        #region Setter

        public static void SetNewRankingProperties(LeagueRankingContentProperties newProps)
        {
            LeagueModel.SetNewRankingProperties(newProps);
        }

        #endregion

        #region Getter

        public static LeagueEventData GetCurrentLeagueEvent(FarmEventsType type)
        {
            return LeagueModel.GetCurrentLeagueEvent(type);
        }

        public static FarmEventsType GetCurrentFarmEventsType()
        {
            return LeagueModel.GetCurrentFarmEventsType();
        }

        public static LeagueEventData GetLeagueEvent(int eventId)
        {
            return LeagueModel.GetLeagueEvent(eventId);
        }

        public static List<LeagueEventData> GetAllLeagueEvents()
        {
            return LeagueModel.GetAllLeagueEvents();
        }

        public static bool IsRestricted(LeagueEventData leagueEventData)
        {
            // The level check uses ?. so a null event does not throw there. The null test then
            // returns true before the feature check reads Type. MyPlayer must be loaded. Co-op
            // events check the CoopLeague restriction and all other types check PlayerLeague.
            return PlayerService.MyPlayer.Level < (leagueEventData?.RequiredLevel ?? 0) ||
                   leagueEventData == null ||
                   FeatureRestrictionService.IsFeatureRestricted(leagueEventData.Type == FarmEventsType.CoopPoints ? RestrictedFeature.CoopLeague : RestrictedFeature.PlayerLeague);
        }

        public static pointRewardType[] GetRewards(FarmEventsType type)
        {
            LeagueEventData leagueEventData = GetCurrentLeagueEvent(type);

            // Level is null when the league level was 0 at build time, and the method returns null
            // then.
            if (leagueEventData?.Level != null)
            {
                foreach (pointRewardsType levelReward in leagueEventData.Level.pointRewards)
                {
                    // The reward tier whose id matches the event's LeagueRewardId is chosen.
                    if (levelReward.pointRewardId == leagueEventData.LeagueRewardId)
                    {
                        return levelReward.pointReward;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the index of the first threshold not yet reached. With thresholds 100, 250 and
        /// 500, 260 points gives 2 and 500 or more gives 3. No rewards gives 0.
        /// </summary>
        public static int GetRewardIndexByPoints(FarmEventsType type, int points)
        {
            pointRewardType[] pointRewards = GetRewards(type);

            if (pointRewards == null)
            {
                return 0;
            }

            for (int i = 0; i < pointRewards.Length; i++)
            {
                pointRewardType reward = pointRewards[i];
                if (points < reward.requiredThreshold)
                {
                    return i;
                }
            }

            return pointRewards.Length;
        }

        #endregion

        #region UpdateTimer

        public static void UpdateCompetition()
        {
            LeagueModel.UpdateCurrentCompetitions();
        }

        #endregion

        public static void UpdatePoints(int leagueEventId, long newPoints)
        {
            LeagueModel.UpdatePoints(leagueEventId, newPoints);
        }

        public static void LeagueEventTapped()
        {
            // Logned user opened the League Dialog
            List<LeagueEventData> leagueEvents = GetAllLeagueEvents();
            // Only the first active event in list order is handled, and the method returns after
            // it.
            for (int i = 0; i < leagueEvents.Count; i++)
            {
                var leagueEvent = leagueEvents[i];
                if (leagueEvent.IsActive)
                {
                    if (!IsRestricted(leagueEvent) && !leagueEvent.HasPlayerSeenThisEvent)
                    {
                        
                        // Storing this id marks it and every lower id of the same type as seen.
                        PlayerPrefs.SetInt(leagueEvent.PreferenceKey, leagueEvent.Id);

                        SeenLeagueEventChanged.Dispatch(leagueEvent.Type);
                    }
                    
                    // The dialog opens for the active event even when it is restricted. Only the
                    // seen marking is skipped.
                    UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.LeagueDialogIdentifier, new LeagueDialogProperties(leagueEvent, -1),
                        DialogPriority.Foreground));

                    return;
                }
            }


            // No active event found
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.LeagueDialogIdentifier, new LeagueDialogProperties(null, -1),
                DialogPriority.Foreground));
        }

        private static void OnClearAllData()
        {
            LeagueModel.ClearAllEvents();
            
            // Required when logging out and in; the building needs a nudge to update its load level
            PlayerService.IsLeagueLevelUpToDate = false;
            // After a clear, co-op points count as possibly outdated until a co-op points update
            // arrives.
            CoopLeaguePointsMaybeOutdated = true;
        }
    }
}
