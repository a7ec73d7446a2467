/*
 * Wraps PlayerModel as the entry point for player data. Its static constructor subscribes to model
 * and league events, re-raises them as its own events, and marks league levels stale when league
 * events end or refresh. SetPlayer grants rewards and opens the level-up dialog when a server
 * update raises the own level, while AddMyPlayerXp turns locally earned XP into a level through
 * the balancing tables. It also sets league event difficulty from league levels and tracks
 * limited-action usage, asking the server when counts run out.
 */
using PELSALIA.AoK.Generated;
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using UnityEngine;

namespace PELSALIA.AoK
{
    public static class PlayerService
    {
        public static event Action MyPlayerInfoChanged;

        public static event Action<string> PlayerNameChanged;
        public static event Action<int>    MyPlayerLevelChanged;

        public static event Action<PlayerProfileData> PlayerProfileDataReceived;

        public static event Action<int> LeagueLevelChanged;
        public static event Action<int> CollectionLeagueLevelChanged;
        public static event Action<int> PlayerProfilePictureUpdated;
        public static event Action<LimitedActionType> LimitedActionDataUpdated;
        
        public static event Action<long> MyPlayerIdChanged;
        
        /// <summary>
        /// Highest level index, taken as the count of PlayerlevelsType values minus one; for
        /// example, 51 values give 50.
        /// </summary>
        private static readonly int maxPlayerLevel;
        
        /// <summary>
        /// Set true by the Update league level methods and reset to false when a league event ends,
        /// or, for collection, when all league events are updated.
        /// </summary>
        public static bool IsLeagueLevelUpToDate           = false;
        public static bool IsCollectionLeagueLevelUpToDate = false;

        /// <summary>
        /// Runs once on first use of this class, so the forwarded events only flow after
        /// PlayerService has been touched.
        /// </summary>
        static PlayerService()
        {
            maxPlayerLevel = PlayerlevelsType.GetValues(typeof(PlayerlevelsType)).Length - 1;

            PlayerModel.MyPlayerInfoChanged += OnMyPlayerInfoChanged;
            
            LeagueModel.LeagueEventEnd           += OnLeagueEventEnd;
            CollectionLeagueModel.LeagueEventEnd += OnCollectionLeagueEventEnd;

            PlayerModel.LeagueLevelChanged           += OnPlayerLeagueLevelChanged;
            PlayerModel.CollectionLeagueLevelChanged += OnPlayerCollectionLeagueLevelChanged;
            
            CollectionLeagueModel.AllLeagueEventsUpdated += OnAllLeagueEventsUpdated;
            PlayerModel.LimitedActionDataUpdated += OnLimitedActionDataUpdated;
            PlayerModel.MyPlayerIdChanged += OnMyPlayerIdChanged;
        }

        private static void OnMyPlayerIdChanged(long playerId)
        {
            MyPlayerIdChanged.Dispatch(playerId);
        }

        private static void OnAllLeagueEventsUpdated()
        {
            IsCollectionLeagueLevelUpToDate = false;
        }
        
        private static void OnLimitedActionDataUpdated(LimitedActionType type)
        {
            LimitedActionDataUpdated.Dispatch(type);
        }

        private static void OnPlayerLeagueLevelChanged(int leagueLevel)
        {
            LeagueLevelChanged.Dispatch(leagueLevel);
        }

        private static void OnPlayerCollectionLeagueLevelChanged(int leagueLevel)
        {
            CollectionLeagueLevelChanged.Dispatch(leagueLevel);
        }

        private static void OnLeagueEventEnd(LeagueEventData leagueEventData)
        {
            IsLeagueLevelUpToDate = false;
        }

        private static void OnCollectionLeagueEventEnd(LeagueEventData leagueEventData)
        {
            IsCollectionLeagueLevelUpToDate = false;
        }

        private static void OnMyPlayerInfoChanged()
        {
            MyPlayerInfoChanged.Dispatch();

            // Restrictions are refreshed after listeners have been told of the change.
            FeatureRestrictionService.UpdatePlayerData(PlayerModel.MyPlayer);
        }

        public static void RequestPlayerProfileInfo(long playerId)
        {
            PlayerProfileInfoServerAction.Send(playerId);
        }

        public static void ForwardPlayerProfileData(PlayerProfileData playerProfileData)
        {
            PlayerProfileDataReceived.Dispatch(playerProfileData);
        }

        /// <summary>
        /// Level-up handling needs a known own player with the same id, a stored level above 0 so
        /// the first load grants nothing, and a higher incoming level.
        /// </summary>
        public static void SetPlayer(PlayerData player)
        {
            var hasLeveledUp = false;

            if (PlayerModel.MyPlayer != null              &&
                PlayerModel.MyPlayerId == player.PlayerId &&
                PlayerModel.MyPlayer.Level > 0            &&
                PlayerModel.MyPlayer.Level < player.Level)
            {
                // Grants the rewards of each level gained from the balancing data: going from 4 to
                // 6 pays the rewards of levels 5 and 6.
                for (var i = PlayerModel.MyPlayer.Level + 1; i <= player.Level; i++)
                {
                    var playerLevelType = BalancingDataModel.GetBalancingData<playerlevelType>(i);
                    foreach (var playerLevelReward in playerLevelType.reward)
                    {
                        var resourceType = (ResourcesType) playerLevelReward.resourceId;
                        PlayerInventoryService.IncreaseValue(resourceType, playerLevelReward.amount);
                    }
                }

                // Other dialogs are closed first, then the level-up dialog opens with foreground
                // priority.
                UIService.CloseAllDialogs();
                UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.LevelUpDialogIdentifier,
                                                      new LevelUpDialogProperties {NewLevel = player.Level},
                                                      DialogPriority.Foreground));

                hasLeveledUp = true;
                QuestInfoServerAction.Send(MyPlayerId);
                OutskirtsInfoServerAction.Send();
            }

            // Compared against MyPlayerId, which is -1 without a joined player, so in that case
            // the data is stored as the other player.
            if (player.PlayerId == MyPlayerId)
            {
                PlayerModel.SetOwnPlayerData(player);
            }
            else
            {
                PlayerModel.SetOtherPlayerData(player);
            }

            // Dispatched after the model update so listeners read the new level and XP.
            if (hasLeveledUp)
            {
                MyPlayerLevelChanged.Dispatch(player.Level);
            }
        }

        public static void RemovePlayerData(bool isMyPlayer)
        {
            PlayerModel.RemovePlayerData(isMyPlayer);
        }

        public static PlayerData GetPlayerData(bool isMyPlayer = true)
        {
            return PlayerModel.GetPlayerData(isMyPlayer);
        }

        /// <summary>
        /// Requires a joined player; raises only PlayerNameChanged, not MyPlayerInfoChanged.
        /// </summary>
        public static void SetPlayerName(string name)
        {
            MyPlayer.PlayerName = name;

            PlayerNameChanged.Dispatch(name);
        }

        public static void JoinAsPlayerId(long playerId)
        {
            PlayerModel.JoinAsPlayerId(playerId);
        }

        /// <summary>
        /// Zero XP is ignored. On a level-up, local XP is left untouched: the optional dialog is
        /// closed and the full player info is requested from the server instead. Otherwise XP and
        /// level are updated locally.
        /// </summary>
        public static void AddMyPlayerXp(long xp, string dialogIdToCloseOnLevelUp = null)
        {
            if (xp == 0)
            {
                return;
            }

            var newXp    = PlayerModel.MyPlayer.Xp + xp;
            var oldLevel = PlayerModel.MyPlayer.Level;
            // The search starts at the current level, so the result never drops below it, even for
            // negative xp.
            var newLevel = GetPlayerLevel(newXp, oldLevel);

            if (newLevel > oldLevel)
            {
                if (dialogIdToCloseOnLevelUp != null)
                {
                    UIService.CloseDialog(new ScreenIdentifier(dialogIdToCloseOnLevelUp));
                }

                PlayerInfoServerAction.Send(PlayerModel.MyPlayerId);
            }
            else
            {
                PlayerModel.UpdateMyPlayerXpAndLevel(newXp, newLevel);
            }
        }

        /// <summary>
        /// Climbs from startLevel while the next level's required XP is at most xp, stopping at
        /// maxPlayerLevel. Example with 100 XP for level 2 and 250 for level 3: xp 200 from level 1
        /// passes level 2 and stops before 3, returning 2. A startLevel at or above the cap is
        /// returned unchanged.
        /// </summary>
        public static int GetPlayerLevel(long xp, int startLevel = 1)
        {
            for (; startLevel < maxPlayerLevel; startLevel++)
            {
                if (GetRequiredPlayerXp(startLevel + 1) > xp)
                {
                    break;
                }
            }

            return startLevel;
        }

        /// <summary>
        /// Levels at or below 0 need no XP, and levels above the cap reuse the top level's
        /// requirement.
        /// </summary>
        public static long GetRequiredPlayerXp(int level)
        {
            if (level <= 0)
            {
                return 0;
            }

            return BalancingDataModel.GetBalancingData<playerlevelType>(level > maxPlayerLevel ? maxPlayerLevel : level).requiredXp;
        }

        /// <summary>
        /// Uses -1 as the no-player value, unlike PlayerModel.MyPlayerId, which uses 0.
        /// </summary>
        public static long MyPlayerId => PlayerModel.MyPlayer == null ? -1 : PlayerModel.MyPlayer.PlayerId;

        public static PlayerData MyPlayer => PlayerModel.MyPlayer;

        public static int       LastLogin => PlayerModel.LastLogin;

        public static int LeagueLevel => PlayerModel.MyPlayer != null ? PlayerModel.MyPlayer.LeagueLevel : 0;
        public static int CollectLeagueLevel => PlayerModel.MyPlayer != null ? PlayerModel.MyPlayer.CollectionLeagueLevel : 0;

        public static void SetLastSeenPlayerLeagueLevel(int leagueLevel)
        {
            PlayerModel.SetLastSeenPlayerLeagueLevel(leagueLevel);
        }

        public static void SetLastSeenCollectLeagueLevel(int leagueLevel)
        {
            PlayerModel.SetLastSeenCollectLeagueLevel(leagueLevel);
        }

        /// <summary>
        /// Marks the league level current, then sets the difficulty of every PlayerPoints league
        /// event from the balancing entry with id 10. The level is 1-based: level 1 reads
        /// difficultyLevel[0].
        /// </summary>
        public static void UpdateLeagueLevel(int level)
        {
            PlayerModel.UpdateLeagueLevel(level);
            IsLeagueLevelUpToDate = true;
            
            // set league event difficulty level
            farmEventType playerPointsfarmEventType = BalancingDataService.GetBalancingData<farmEventType>(10);
            var leagueEventDatas = LeagueModel.GetAllLeagueEvents();
            for (var i = 0; i < leagueEventDatas.Count; i++)
            {
                LeagueEventData leagueEventData = leagueEventDatas[i];
                if (leagueEventData.Type == FarmEventsType.PlayerPoints)
                {
                    leagueEventData.Level = playerPointsfarmEventType.difficultyLevel[level - 1];
                }
            }
        }

        public static void UpdateProfilePicture(int newProfilePicId)
        {
            MyPlayer.PlayerProfilePictureId = newProfilePicId;
            PlayerProfilePictureUpdated.Dispatch(newProfilePicId);
        }

        /// <summary>
        /// For each collectLeague balancing event, every collection league event whose type value
        /// equals that event's id gets difficultyLevel[leagueLevel - 1]; leagueLevel is 1-based.
        /// </summary>
        public static void UpdateCollectLeagueLevel(int leagueLevel)
        {
            PlayerModel.UpdateCollectionLeagueLevel(leagueLevel);
            IsCollectionLeagueLevelUpToDate = true;

            IList<LeagueEventData> leagueEventDatas = CollectionLeagueModel.GetAllLeagueEvents();

            // find all farmEvents of type 'collection' and update their difficult levels
            foreach (var farmEventType in BalancingDataService.GetBalancingData<farmEventType>())
            {
                if (farmEventType.type != eventType.collectLeague)
                {
                    continue;
                }

                // update difficult level
                for (var i = 0; i < leagueEventDatas.Count; i++)
                {
                    var leagueEventData = leagueEventDatas[i];
                    if ((int) leagueEventData.Type == farmEventType.id)
                    {
                        leagueEventData.Level = farmEventType.difficultyLevel[leagueLevel - 1];
                    }
                }
            }
        }
        
        /// <summary>
        /// Reuses the stored object when one exists, so earlier references see the change. The
        /// relative secondsToReset becomes an absolute timestamp: at time 500 with 60 seconds it
        /// stores 560.
        /// </summary>
        public static void SetActionLimit(LimitedActionType type, int amount, int maxAmount, float secondsToReset, float totalResetTime, LimitedActionResetType resetType)
        {
            var actionLimit = PlayerModel.GetActionLimit(type) ?? new LimitedActionData();
            actionLimit.Amount              = amount;
            actionLimit.MaxAmount           = maxAmount;
            actionLimit.ResetTimestamp      = TimeUtil.RealTimeSinceStartup + secondsToReset;
            actionLimit.TotalResetTime      = totalResetTime;
            actionLimit.ResetType           = resetType;

            PlayerModel.SetActionLimit(type, actionLimit);
        }
        
        /// <summary>
        /// An unknown type counts as blocked. Otherwise the limit blocks only while the count is at
        /// the cap and the reset time lies ahead: at 3 of 3 with 10 seconds left it is reached, and
        /// at -1 seconds it is not.
        /// </summary>
        public static bool IsActionLimitReached(LimitedActionType type)
        {
            var limitedActionData = PlayerModel.GetActionLimit(type);
            if (limitedActionData == null) return true;
            
            return limitedActionData.LimitReached && limitedActionData.RemainingTimeUntilReset > 0;
        }

        /// <summary>
        /// Returns 0 for an unknown type; the value is negative once the reset time has passed.
        /// </summary>
        public static float GetRemainingTimeToResetLimittedAction(LimitedActionType type)
        {
            var data = PlayerModel.GetActionLimit(type);
            return data?.RemainingTimeUntilReset ?? 0;
        }

        public static void GetLimitedActionResetTimes(LimitedActionType type, out float remainingTIme, out float totalTime)
        {
            var data      = PlayerModel.GetActionLimit(type);
            remainingTIme = data?.RemainingTimeUntilReset ?? 0;
            totalTime     = data?.TotalResetTime ?? 0;
        }
        
        /// <summary>
        /// The count rises locally. Once it hits the cap, multi-use limits and daily or other
        /// single-use limits are refreshed from the server, while an OnAction single-use limit
        /// restarts its own timer from TotalResetTime. Because the check is &gt;=, every further
        /// use past the cap repeats this.
        /// </summary>
        public static void AddUsageOnActionLimit(LimitedActionType type)
        {
            var actionLimit = PlayerModel.GetActionLimit(type);
            if (actionLimit != null)
            {
                actionLimit.Amount++;
                if (actionLimit.LimitReached)
                {
                    if (actionLimit.MaxAmount > 1)
                    {
                        LimitedActionInfoServerAction.Send();
                    }
                    else
                    {
                        switch (actionLimit.ResetType)
                        {
                            case LimitedActionResetType.DailyBase:
                                LimitedActionInfoServerAction.Send();
                                break;
                            case LimitedActionResetType.OnAction:
                                actionLimit.ResetTimestamp = TimeUtil.RealTimeSinceStartup + actionLimit.TotalResetTime;
                                // Stored again only to raise LimitedActionDataUpdated; the object
                                // is already the stored one.
                                PlayerModel.SetActionLimit(type, actionLimit);
                                break;
                            default:
                                LimitedActionInfoServerAction.Send();
                                break;
                        }
                    }
                }
            }
            else
            {
                // With no entry there is nothing to count, so the server is asked for the limits.
                GGLog.LogWarning($"LimitedActionType '{type}' was not found. Requesting Info", LogMessageType.Player);
                LimitedActionInfoServerAction.Send();
            }
        }

        /// <summary>
        /// No event is raised and unknown types are ignored; listeners see the lower count on their
        /// next read.
        /// </summary>
        public static void ReduceUsageOnActionLimit(LimitedActionType type)
        {
            var actionLimit = PlayerModel.GetActionLimit(type);
            if (actionLimit != null)
            {
                actionLimit.Amount--;
            }
        }
    }
}
