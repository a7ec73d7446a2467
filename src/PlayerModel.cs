/*
 * Holds the client's player state in static storage: the own player, one other viewed player, and
 * limited-action entries keyed by the action type's integer value. Writes go through its methods,
 * which raise events for own-player info, league levels, limited actions and a new player id, so
 * services can react without polling. Once set, own-player data stays a single instance, because
 * later updates copy into it.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using PELSALIA.AoK.Generated.Protobuf;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Usage counter for an action capped at MaxAmount, with ResetTimestamp on the
    /// TimeUtil.RealTimeSinceStartup clock. Example: a timestamp of 130 read at time 100 gives 30
    /// seconds remaining; after 130 the value turns negative.
    /// </summary>
    public class LimitedActionData
    {
        public float                    ResetTimestamp;
        public int                      MaxAmount;
        public int                      Amount;
        public float                    TotalResetTime;
        public LimitedActionResetType   ResetType;
        public float                    RemainingTimeUntilReset => ResetTimestamp - TimeUtil.RealTimeSinceStartup;
        /// <summary>
        /// Uses &gt;=, so a MaxAmount of 0 counts as reached even with no usage.
        /// </summary>
        public bool                     LimitReached => Amount >= MaxAmount;
    }
    
    /// <summary>
    /// Model object to store the player data, which includes id, xp, level and league levels
    /// </summary>
    public class PlayerData
    {
        public long   PlayerId;
        public string PlayerName = string.Empty;
        public long   Xp;
        public long   CoopId;
        public int    Level;
        public int    PlayerProfilePictureId;
        public int    LeagueLevel; // current league level of player
        public int    CollectionLeagueLevel;
        public bool AcceptsCoopInvites;

        /// <summary>
        /// Copies every field in place, so code that holds the MyPlayer reference sees the new
        /// values.
        /// </summary>
        public void CopyFrom(PlayerData other)
        {
            PlayerId = other.PlayerId;
            PlayerName = other.PlayerName;
            Xp        = other.Xp;
            CoopId    = other.CoopId;
            Level = other.Level;
            PlayerProfilePictureId = other.PlayerProfilePictureId;
            LeagueLevel            = other.LeagueLevel;
            CollectionLeagueLevel  = other.CollectionLeagueLevel;
            AcceptsCoopInvites = other.AcceptsCoopInvites;
        }
    }

    public static class PlayerModel
    {
        public static event Action           MyPlayerInfoChanged;
        public static event Action<int>      LeagueLevelChanged;
        public static event Action<int>      CollectionLeagueLevelChanged;
        public static event Action<LimitedActionType> LimitedActionDataUpdated;
        public static event Action<long>     MyPlayerIdChanged;

        /// <summary>
        /// Keyed by (int)LimitedActionType; 8 is only the starting capacity.
        /// </summary>
        private static readonly Dictionary<int, LimitedActionData> limitedActionData = new Dictionary<int, LimitedActionData>(8);

        private static PlayerData otherPlayerData;

        /// <summary>
        /// Yields 0 when no player is joined, whereas PlayerService.MyPlayerId yields -1.
        /// </summary>
        public static long MyPlayerId => MyPlayer?.PlayerId ?? 0;

        public static PlayerData MyPlayer { get; private set; }
        
        public static int LastLogin   { get; private set; }

        /// <summary>
        /// Only changes to the own player raise MyPlayerInfoChanged; other ids are ignored.
        /// </summary>
        private static void NotifyAboutChanges(long playerId)
        {
            bool isMyPlayer = MyPlayer != null && MyPlayer.PlayerId == playerId;

            if (isMyPlayer)
            {
                MyPlayerInfoChanged.Dispatch();
            }
        }

        /// <summary>
        /// Creates a fresh PlayerData holding only the id and stamps LastLogin from local time.
        /// Repeating the same id does nothing; a different id logs an error and keeps the current
        /// player unless forceOverwrite is set.
        /// </summary>
        public static void JoinAsPlayerId(long playerId, bool forceOverwrite = false)
        {
            if (MyPlayer == null ||  forceOverwrite)
            {
                MyPlayer = new PlayerData() {PlayerId = playerId};
                LastLogin = (int) TimeUtil.TimeStamp(DateTime.Now);
                MyPlayerIdChanged.Dispatch(playerId);
            }
            else if (MyPlayer.PlayerId != playerId)
            {
                GGLog.LogError("There is already a joined player defined! Make sure you join only once with a player id!", LogMessageType.Preferences);
            }
        }

        /// <summary>
        /// The first call stores the given object itself, and later calls copy into the existing
        /// one. Either way MyPlayer then carries the new id, so the notify check passes.
        /// </summary>
        public static void SetOwnPlayerData(PlayerData newPlayerData)
        {
            if (MyPlayer == null)
            {
                MyPlayer = newPlayerData;
            }
            else
            {
                MyPlayer.CopyFrom(newPlayerData);
            }

            NotifyAboutChanges(newPlayerData.PlayerId);
        }

        public static void SetOtherPlayerData(PlayerData playerData)
        {
            otherPlayerData = playerData;
        }

        public static void RemovePlayerData(bool isMyPlayer)
        {
            if (isMyPlayer)
            {
                MyPlayer = null;
            }
            else
            {
                otherPlayerData = null;
            }
        }

        public static PlayerData GetPlayerData(bool isMyPlayer)
        {
            return isMyPlayer ? MyPlayer : otherPlayerData;
        }

        /// <summary>
        /// Raises only MyPlayerInfoChanged, not a level event.
        /// </summary>
        public static void UpdateMyPlayerXpAndLevel(long xp, int level)
        {
            if (MyPlayer != null)
            {
                MyPlayer.Xp    = xp;
                MyPlayer.Level = level;
                NotifyAboutChanges(MyPlayer.PlayerId);
            }
            else
            {
                GGLog.LogError("There is no joined player defined! You must join a player before you can update xp and level!", LogMessageType.Preferences);
            }
        }

        public static void SetLastSeenPlayerLeagueLevel(int leagueLevel)
        {
            // Written and saved at once so the value survives a restart.
            PlayerPrefs.SetInt("LastPlayerLeagueLevel", leagueLevel);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Requires a joined player, since MyPlayer is dereferenced directly; the event fires only
        /// when the value differs.
        /// </summary>
        public static void UpdateLeagueLevel(int leagueLevel)
        {
            if (MyPlayer.LeagueLevel != leagueLevel)
            {
                MyPlayer.LeagueLevel = leagueLevel;
                LeagueLevelChanged.Dispatch(leagueLevel);
            }
        }

        public static void UpdateCollectionLeagueLevel(int leagueLevel)
        {
            if (MyPlayer.CollectionLeagueLevel != leagueLevel)
            {
                MyPlayer.CollectionLeagueLevel = leagueLevel;
                CollectionLeagueLevelChanged.Dispatch(leagueLevel);
            }
        }

        public static void SetLastSeenCollectLeagueLevel(int leagueLevel)
        {
            PlayerPrefs.SetInt("LastCollectLeagueLevel", leagueLevel);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Returns null when nothing has been stored for the type.
        /// </summary>
        public static LimitedActionData GetActionLimit(LimitedActionType type)
        {
            limitedActionData.TryGetValue((int) type, out LimitedActionData data);
            return data;
        }

        /// <summary>
        /// Replaces the entry and dispatches even when the same object is passed back, which
        /// PlayerService uses to announce in-place edits.
        /// </summary>
        public static void SetActionLimit(LimitedActionType type, LimitedActionData data)
        {
            limitedActionData[(int) type] = data;
            LimitedActionDataUpdated.Dispatch(type);
        }
    }
}
