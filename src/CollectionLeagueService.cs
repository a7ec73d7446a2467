using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Helper-class so that we can have a static interface for the model.
    /// </summary>
    public static class CollectionLeagueService
    {
        /// <summary>
        /// A single timer is re-armed after every model update to fire at the next state change.
        /// </summary>
        private static readonly DefaultTimer updateTimer;

        static CollectionLeagueService()
        {
            // The subscriptions live in the static constructor, so they are made once, when this
            // class is first accessed.
            CollectionLeagueModel.AllLeagueEventsUpdated += OnAllLeagueEventsUpdated;
            CollectionLeagueModel.LeagueEventEnd += OnLeagueEventEnd;
            FarmService.ClearAllData += OnClearAllData;

            updateTimer = new DefaultTimer("Collection League Event", 0f, UpdateCompetition);
        }

        /// <summary>
        /// Event indicates change for all league event data. Dispatched when league data is set or time goes by.
        /// </summary>
        public static event Action AllLeagueEventsUpdated;

        /// <summary>
        /// Dispatched when a league event has ended.
        /// </summary>
        public static event Action<LeagueEventData> LeagueEventEnd;

        /// <summary>
        /// Initializes the model with a full set of Collection Competition data.
        /// </summary>
        /// <param name="data">The event data.</param>
        public static void Initialize(IList<LeagueEventData> data)
        {
            CollectionLeagueModel.Initialize(data);
        }

        private static void OnAllLeagueEventsUpdated()
        {
            // update the interval to when the next competition should update its state and re-trigger the timer
            updateTimer.UpdateEndTimeStamp(TimeUtil.RealTimeSinceStartup + CollectionLeagueModel.ShortestUpdateTime);
            AllLeagueEventsUpdated.Dispatch();
        }

        private static void OnLeagueEventEnd(LeagueEventData data)
        {
            // Closes the league dialog before forwarding the end event, so listeners run after the
            // dialog has been asked to close.
            UIService.CloseDialog(ScreenIdentifierType.CollectionLeagueDialogIdentifier);

            LeagueEventEnd.Dispatch(data);
        }

        private static void UpdateCompetition()
        {
            CollectionLeagueModel.UpdateCurrentCompetitions();
        }

        /// <summary>
        /// Gets the current active league for the player
        /// </summary>
        /// <returns></returns>
        public static LeagueEventData GetRunningLeagueForPlayer()
        {
            // Returns the first running league in model order whose RequiredLevel the player
            // meets, or null when none qualifies.
            int playerLevel = PlayerService.MyPlayer.Level;

            List<LeagueEventData> runningLeagues = CollectionLeagueModel.GetRunningLeagues();

            for (int i = 0; i < runningLeagues.Count; i++)
            {
                LeagueEventData leagueEventData = runningLeagues[i];

                if (leagueEventData.RequiredLevel <= playerLevel)
                {
                    return leagueEventData;
                }
            }

            return null;
        }

        private static void OnClearAllData()
        {
            CollectionLeagueModel.ClearAllEvents();
            // Marks the league level as stale; the dialog will not refresh its tabs until this
            // flag is set again.
            PlayerService.IsCollectionLeagueLevelUpToDate = false;
        }

        ///<summary>
        /// Returns the index of the next reward the player has to reach to complete the current collection league
        ///</summary>
        public static int GetRewardIndexByPoints(FarmEventsType type, int points)
        {
            // Example with thresholds [100, 250, 500]: 0 points gives 0, 250 gives 2, and 600
            // gives 3, the array length, meaning every reward has been reached. Thresholds are
            // assumed to be in ascending order.
            pointRewardType[] rewards = GetRewards(type);

            if (rewards == null)
            {
                // With no active event of this type, or no matching reward set, this returns 0,
                // which is the same as "first reward pending".
                return 0;
            }

            for (int i = 0; i < rewards.Length; ++i)
            {
                pointRewardType reward = rewards[i];
                if (points < reward.requiredThreshold)
                {
                    return i;
                }
            }

            return rewards.Length;
        }

        ///<summary>
        /// Returns the rewards for this collection league event
        ///</summary>
        public static pointRewardType[] GetRewards(FarmEventsType type)
        {
            // Uses the reward set whose id equals the event's LeagueRewardId. Returns null when no
            // active event exists, Level is null, or no id matches.
            LeagueEventData data = CollectionLeagueModel.GetCurrentLeagueEvent(type);
            if (data?.Level != null)
            {
                foreach (pointRewardsType pointReward in data.Level.pointRewards)
                {
                    if (pointReward.pointRewardId == data.LeagueRewardId)
                    {
                        return pointReward.pointReward;
                    }
                }
            }

            return null;
        }
    }
}
