/*
 * Static front for coop state: it reads and writes the coop data kept by CoopModel, re-raises
 * CoopModel's events as its own, and answers role and permission questions from the coop balancing
 * data. The static constructor subscribes to model, player, league and app-resume events the first
 * time the class is used. Freshness flags such as MemberListUpToDate are set by the setters here
 * and by callers. They are cleared on resume, on coop changes and on leaving. Role tables are
 * built lazily from balancing data on first use, and a timer dispatches CoopProjectUnlocked once
 * the project lockout runs out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public static class CoopService
    {
        /// <summary>
        /// Id of the coop settings entry in the balancing data; both role tables are built from it.
        /// </summary>
        public const int kCoopBalancingId = 1;

        /// <summary>
        /// Last coop id seen through the MyCoopId getter, which is the only place it is written.
        /// OnMyPlayerChanged compares the player's new coop id against it to spot joining and
        /// leaving.
        /// </summary>
        private static long cachedCoopId;
        public static bool HelpListUpToDate;
        /// <summary>
        /// Maps each role entry to its set of permissions; built on the first HasPermission call
        /// and then reused.
        /// </summary>
        private static Dictionary<coopRoleType, HashSet<coopPermissionType>> rankMap;

        /// <summary>
        /// Maps roleId to role entry; built on the first GetRoleById call.
        /// </summary>
        private static Dictionary<int, coopRoleType> coopRoles;

        public static bool MemberListUpToDate;

        public static bool CoopInfoUpToDate;

        public static bool IsLeagueLevelUpToDate;

        /// <summary>
        /// Absolute unlock time on the RealTimeSinceStartup clock, not a duration.
        /// </summary>
        private static float CoopProjectsUnlockTimestamp;

        /// <summary>
        /// A single timer object is reused for every unlock schedule, so a new schedule replaces
        /// the old one.
        /// </summary>
        private static readonly DefaultTimer coopProjectUnlockTimer;

        /// <summary>
        /// Runs once, on first access to any member; until then none of these events are forwarded.
        /// </summary>
        static CoopService()
        {
            coopProjectUnlockTimer = new DefaultTimer("coopProjectUnlockTimer");
            CoopModel.MyCoopUpdated += OnMyCoopUpdated;
            CoopModel.HelpPointsUpdated += OnHelpPointsUpdated;
            CoopModel.CooldownTimestampChanged += OnCollectCooldownChanged;
            PlayerModel.MyPlayerInfoChanged += OnMyPlayerChanged;
            UnityEventHook.Resumed += OnResumedFromBackground;
            CoopModel.NewCoopLevelReached += OnNewCoopLevelReached;
            LeagueModel.LeagueEventEnd += OnLeagueEventEnd;
            CoopModel.LeagueLevelChanged += OnCoopLeagueLevelChanged;
            CoopModel.ImprovementUpdated += OnImprovementUpdated;
            CoopModel.PendingCoopInvitationAdded += data => PendingCoopInvitationAdded.Dispatch(data);
        }

        private static void OnCoopLeagueLevelChanged(int leagueLevel)
        {
            LeagueLevelChanged.Dispatch(leagueLevel);
        }

        private static void OnLeagueEventEnd(LeagueEventData leagueEventData)
        {
            IsLeagueLevelUpToDate = false;
        }

        private static void OnNewCoopLevelReached(int level)
        {
            NewCoopLevelReached.Dispatch(level);
        }

        /// <summary>
        /// After the app resumes, member, help and coop info are treated as stale; the league level
        /// flag is kept.
        /// </summary>
        private static void OnResumedFromBackground(float f)
        {
            HelpListUpToDate = false;
            MemberListUpToDate = false;
            CoopInfoUpToDate = false;
        }

        /// <summary>
        /// Duplicate permissions within a role collapse in the HashSet, but listing the same role
        /// twice makes Dictionary.Add throw.
        /// </summary>
        private static Dictionary<coopRoleType, HashSet<coopPermissionType>> CreateRankMap()
        {
            var resultDict = new Dictionary<coopRoleType, HashSet<coopPermissionType>>();
            var balancingData = BalancingDataModel.GetBalancingData<coopSettingType>(kCoopBalancingId);
            for (var i = 0; i < balancingData.coopRole.Length; i++)
            {
                var rank = balancingData.coopRole[i];
                var tempList = new List<coopPermissionType>();
                foreach (var type in rank.coopPermission)
                {
                    tempList.Add(type.permissionFor);
                }
                resultDict.Add(rank, new HashSet<coopPermissionType>(tempList));
            }

            return resultDict;
        }

        /// <summary>
        /// roleId must be unique across roles, or Dictionary.Add throws.
        /// </summary>
        private static Dictionary<int, coopRoleType> CreateRoleList()
        {
            var resultDict = new Dictionary<int, coopRoleType>();
            var balancingData = BalancingDataModel.GetBalancingData<coopSettingType>(kCoopBalancingId);
            foreach (var rank in balancingData.coopRole)
            {
                resultDict.Add(rank.roleId, rank);
            }

            return resultDict;
        }

        /// <summary>
        /// Example: at RealTimeSinceStartup 100 with 30 seconds to go, the unlock time becomes 130.
        /// The timer is cancelled before its end time and callback are changed, then it is
        /// scheduled again.
        /// </summary>
        public static void SetCoopProjectsUnlockRemainingSeconds(float secondsUntilUnlock)
        {
            CoopProjectsUnlockTimestamp = TimeUtil.RealTimeSinceStartup + secondsUntilUnlock;

            coopProjectUnlockTimer.Cancel();
            coopProjectUnlockTimer.UpdateEndTimeStamp(CoopProjectsUnlockTimestamp);
            coopProjectUnlockTimer.UpdateCallback(OnCoopProjectUnlocked);

            TimeService.ScheduleTimer(coopProjectUnlockTimer);
        }

        public static float GetSecondsUntilCoopProjectsUnlock()
        {
            var remaining = CoopProjectsUnlockTimestamp - TimeUtil.RealTimeSinceStartup;
            // Clamped so that a passed unlock time reads as 0: at time 140, 130 - 140 gives -10,
            // and 0 is returned.
            return Mathf.Max(0, remaining);
        }

        public static bool IsPlayerAbleToParticipateOnProjects()
        {
            // Until SetCoopProjectsUnlockRemainingSeconds is called, the timestamp is 0 and this
            // returns true.
            return GetSecondsUntilCoopProjectsUnlock() <= 0;
        }

        private static void OnCoopProjectUnlocked()
        {
            // The timer is removed from TimeService before listeners hear of the unlock.
            TimeService.CancelTimer(coopProjectUnlockTimer);
            CoopProjectUnlocked.Dispatch();
        }

        public static void SetPendingCoopInvitation(CoopInvitationData coopInvitationData)
        {
            CoopModel.SetPendingCoopInvitation(coopInvitationData);
        }

        public static CoopInvitationData GetPendingCoopInvitation()
        {
            return CoopModel.GetPendingCoopInvitation();
        }

        public static void SetImprovement(long coopId, int improvementId, int improvementLevel)
        {
            CoopModel.SetImprovement(coopId, improvementId, improvementLevel);
        }

        public static int GetImprovementLevel(long coopId, int improvementId)
        {
            return CoopModel.GetImprovementLevel(coopId, improvementId);
        }

        public static coopRoleType GetRoleById(int roleId)
        {
            if (coopRoles == null)
            {
                coopRoles = CreateRoleList();
            }

            // Unknown role ids give null rather than throwing.
            return coopRoles.TryGetValue(roleId, out var result) ? result : null;
        }

        public static CoopMember GetMemberById(long memberId)
        {
            // Linear search of the own coop's members; MyCoop must be set, and a missing id gives
            // null.
            for (var i = 0; i < MyCoop.Members.Count; i++)
            {
                var member = MyCoop.Members[i];
                if (member.PlayerId == memberId)
                {
                    return member;
                }
            }

            return null;
        }

        public static coopPermissionType[] GetPermissions(coopRoleType role)
        {
            // Builds a new array in balancing order on each call, without using rankMap, so
            // duplicate permissions stay in it.
            var tempList = new List<coopPermissionType>(role.coopPermission.Length);
            for (var i = 0; i < role.coopPermission.Length; i++)
            {
                var permission = role.coopPermission[i];
                tempList.Add(permission.permissionFor);
            }

            return tempList.ToArray();
        }

        public static bool HasPermission(coopRoleType role, coopPermissionType permissionType)
        {
            // The map is built before the null check, so even a call with a null role loads the
            // balancing data.
            if (rankMap == null)
            {
                rankMap = CreateRankMap();
            }

            if (role == null)
            {
                return false;
            }
            
            // A role absent from the map, or present without the permission, gives false.
            return rankMap.TryGetValue(role, out var permissions) && permissions.Contains(permissionType);
        }

        /// <summary>
        /// Only allows kicks within the own coop, and never of the local player; target and its
        /// Role must be non-null. Role 0 can't be kicked. Roles 1, 2 and 3 need the matching kick
        /// permission and must pass the matching check; for example, a role with canKickMember
        /// against a roleId 2 target passes both. Other ids are logged and refused.
        /// </summary>
        public static bool CanKickTarget(coopRoleType role, long coopId, CoopMember target)
        {
            if (coopId != MyCoopId)
            {
                return false;
            }

            if (target.PlayerId == PlayerService.MyPlayerId)
            {
                return false;
            }

            if (role == null)
            {
                return false;
            }

            switch (target.Role.roleId)
            {
                case 0:
                    return false;
                case 3:
                    return HasPermission(role, coopPermissionType.canKickCandidate) && CanKickCandidate(target);
                case 1:
                    return HasPermission(role, coopPermissionType.canKickDeputy) && CanKickDeputy(target);
                case 2:
                    return HasPermission(role, coopPermissionType.canKickMember) && CanKickMember(target);
                default:
                    GGLog.LogWarning("Unknown roleId has been requested to kick: " + target.Role.roleId, LogMessageType.Coop);
                    return false;
            }
        }

        /// <summary>
        /// Uses the same coop and role gate as CanKickTarget, but the local player is not excluded
        /// here.
        /// </summary>
        public static bool CanChangeRankTarget(coopRoleType role, long coopId, CoopMember target)
        {
            if (coopId != MyCoopId)
            {
                return false;
            }

            if (role == null)
            {
                return false;
            }

            // Each target is checked against the permission for the next rank up; role 0 and
            // unknown ids return false.
            switch (target.Role.roleId)
            {
                case 0:
                    return false;
                case 1:
                    return HasPermission(role, coopPermissionType.canPromoteLeader) && CanPromoteLeader(target);
                case 2:
                    return HasPermission(role, coopPermissionType.canPromoteDeputy) && CanPromoteDeputy(target);
                case 3:
                    return HasPermission(role, coopPermissionType.canPromoteMember) && CanPromoteMember(target);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Generic check that first requires the own coop, a role and the permission itself. Kick
        /// and promote permissions pass target to a helper that logs and refuses a null target,
        /// while canEditCoopStats ignores the target and gives true. Any permission not listed is
        /// logged and refused, even when the role holds it.
        /// </summary>
        public static bool CanPerformAction(coopRoleType role, coopPermissionType permissionType, long coopId, CoopMember target = null)
        {
            if (coopId != MyCoopId)
            {
                return false;
            }

            if (role == null)
            {
                return false;
            }

            if (HasPermission(role, permissionType))
            {
                switch (permissionType)
                {
                    case coopPermissionType.canKickMember:
                        return CanKickMember(target);
                    case coopPermissionType.canKickDeputy:
                        return CanKickDeputy(target);
                    case coopPermissionType.canKickLeader:
                        return CanKickLeader(target);
                    case coopPermissionType.canKickCandidate:
                        return CanKickCandidate(target);
                    case coopPermissionType.canEditCoopStats:
                        return true;
                    case coopPermissionType.canPromoteMember:
                        return CanPromoteMember(target);
                    case coopPermissionType.canPromoteDeputy:
                        return CanPromoteDeputy(target);
                    case coopPermissionType.canPromoteLeader:
                        return CanPromoteLeader(target);
                    default:
                        GGLog.LogWarning("Not handling permission type " + permissionType, LogMessageType.Coop);
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// Each kick helper requires the target's roleId to be exactly the one it kicks, 3 here,
        /// and requires that the target is not the local player.
        /// </summary>
        private static bool CanKickCandidate(CoopMember target)
        {
            if (target == null)
            {
                GGLog.LogWarning("You have to specify a target if you want to kick a candidate!", LogMessageType.Coop);
                return false;
            }
            
            return target.Role.roleId == 3 && target.PlayerId != PlayerService.MyPlayerId;
        }

        private static bool CanKickMember(CoopMember target)
        {
            if (target == null)
            {
                GGLog.LogWarning("You have to specify a target if you want to kick a member!", LogMessageType.Coop);
                return false;
            }
            
            return target.Role.roleId == 2 && target.PlayerId != PlayerService.MyPlayerId;
        }

        private static bool CanKickDeputy(CoopMember target)
        {
            if (target == null)
            {
                GGLog.LogWarning("You have to specify a target if you want to kick a deputy!", LogMessageType.Coop);
                return false;
            }
            
            return target.Role.roleId == 1 && target.PlayerId != PlayerService.MyPlayerId;
        }

        private static bool CanKickLeader(CoopMember target)
        {
            if (target == null)
            {
                GGLog.LogWarning("You have to specify a target if you want to kick a leader!", LogMessageType.Coop);
                return false;
            }
            
            // Leaders have roleId 0, which CanKickTarget refuses outright; only CanPerformAction
            // with canKickLeader reaches this.
            return target.Role.roleId == 0 && target.PlayerId != PlayerService.MyPlayerId;
        }

        /// <summary>
        /// The three promote helpers share one rule: any target whose roleId isn't 0 passes.
        /// Neither self nor the current rank is checked.
        /// </summary>
        private static bool CanPromoteLeader(CoopMember target)
        {
            if (target == null)
            {
                GGLog.LogWarning("You have to specify a target if you want to promote someone to a leader!", LogMessageType.Coop);
                return false;
            }
            
            return target.Role.roleId != 0;
        }

        private static bool CanPromoteDeputy(CoopMember target)
        {
            if (target == null)
            {
                GGLog.LogWarning("You have to specify a target if you want to promote someone to a deputy!", LogMessageType.Coop);
                return false;
            }
            
            return target.Role.roleId != 0;
        }

        private static bool CanPromoteMember(CoopMember target)
        {
            if (target == null)
            {
                GGLog.LogWarning("You have to specify a target if you want to promote someone to a member!", LogMessageType.Coop);
                return false;
            }
            
            return target.Role.roleId != 0;
        }

        /// <summary>
        /// True only when a MyCoop is set and it has this id.
        /// </summary>
        public static bool CanLeaveAlliance(long coopId)
        {
            return CoopModel.MyCoop != null && CoopModel.MyCoop.Id == coopId;
        }

        /// <summary>
        /// Traced cases: going from coop 5 to coop 0, both inner branches run, first clearing
        /// MyCoop and then setting it to GetCoop(0). Going from coop 5 to 7, MyCoop becomes the
        /// model's coop 7. Going from no cached id to 7, MyCoop is set only if the model already
        /// holds coop 7. cachedCoopId itself is not updated here.
        /// </summary>
        private static void OnMyPlayerChanged()
        {
            var newCoopId = PlayerService.MyPlayer.CoopId;
            if (cachedCoopId > 0)
            {
                if (newCoopId == 0)
                {
                    CoopModel.SetMyCoop(null, PlayerService.MyPlayerId);
                    CoopInfoUpToDate = false;
                    MemberListUpToDate = false;
                }
                
                if (newCoopId != cachedCoopId)
                {
                    CoopModel.SetMyCoop(CoopModel.GetCoop(newCoopId), PlayerService.MyPlayerId);
                    CoopInfoUpToDate = false;
                    MemberListUpToDate = false;
                }
            }
            
            if (cachedCoopId == 0 && newCoopId > 0)
            {
                //We were not in a coop and now we are in one! This has to be the case when we receive the initial authentication-response
                var newCoop = CoopModel.GetCoop(newCoopId);
                if (newCoop != null)
                {
                    CoopModel.SetMyCoop(newCoop, PlayerService.MyPlayerId);
                }
            }
        }

        private static void OnCollectCooldownChanged(float newTimestamp)
        {
            CooldownTimestampChanged.Dispatch(newTimestamp);
        }

        private static void OnMyCoopUpdated(CoopData coopData)
        {
            MyCoopUpdated.Dispatch(coopData);
        }

        public static event Action<CoopData> MyCoopUpdated;

        private static void OnImprovementUpdated(long coopId, int improvementId, int improvementLevel)
        {
            ImprovementUpdated.Dispatch(coopId, improvementId, improvementLevel);
        }

        private static void OnHelpPointsUpdated()
        {
            HelpPointsUpdated.Dispatch();
        }

        public static event Action HelpPointsUpdated;
        public static event Action<float> CooldownTimestampChanged;
        public static event Action<int> NewCoopLevelReached;

        /// <summary>
        /// Expects a non-empty level table ordered by rising requiredCoopXp. At or above the last
        /// requirement, the last level is returned; otherwise the result is one below the first
        /// level whose requirement exceeds xp. Example with requirements 0, 100 and 300 for levels
        /// 1 to 3: xp 150 stops at level 3 and gives 2, and xp 300 gives 3.
        /// </summary>
        public static int GetLevel(long xp, int startLevel = 1)
        {
            var level = startLevel;
            var allLevels = BalancingDataService.GetBalancingData<cooplevelType>();
            if (xp >= allLevels[allLevels.Length - 1].requiredCoopXp)
            {
                level = allLevels[allLevels.Length - 1].level;
            }
            else
            {
                foreach (var levelData in allLevels)
                {
                    if (levelData.requiredCoopXp > xp)
                    {
                        level = levelData.level - 1;
                        break;
                    }
                }
            }

            return level;
        }

        public static bool PlayerHasCoop()
        {
            return PlayerModel.MyPlayer != null && PlayerModel.MyPlayer.CoopId > 0;
        }

        public static long MyCoopId
        {
            get
            {
                // Each read refreshes cachedCoopId; 0 means no coop, and MyPlayer must be set.
                cachedCoopId = PlayerModel.MyPlayer.CoopId;
                return cachedCoopId;
            }
        }

        /// <summary>
        /// Any coop is stored, but only the player's own coop becomes MyCoop. For that coop, info
        /// is marked fresh while the member and help lists are marked stale, so callers that have
        /// just rebuilt the member list must set its flag after this call.
        /// </summary>
        public static void SetCoop(CoopData coop)
        {
            CoopModel.SetCoop(coop);
            if (PlayerModel.MyPlayer.CoopId == coop.Id)
            {
                CoopInfoUpToDate = true;
                MemberListUpToDate = false;
                HelpListUpToDate = false;
                CoopModel.SetMyCoop(coop, PlayerModel.MyPlayerId);
            }
        }

        public static void JoinCoop(CoopData coop)
        {
            // Stored first so CoopJoined listeners already find the coop in the model; it becomes
            // MyCoop only if the player's CoopId already matches.
            SetCoop(coop);
            CoopJoined.Dispatch(coop);
        }

        public static event Action<CoopData> CoopJoined;

        public static event Action<int> LeagueLevelChanged;

        public static CoopData MyCoop => CoopModel.MyCoop;

        public static CoopData GetCoop(long coopId)
        {
            return CoopModel.GetCoop(coopId);
        }

        /// <summary>
        /// Null until the model reports a role as set.
        /// </summary>
        public static coopRoleType MyCoopRole => CoopModel.MyRoleIsSet ? CoopModel.MyRole : null;

        public static void DeleteMyCoop()
        {
            // The old id is read before the player's CoopId is zeroed, so the right coop is
            // removed; alliance buffs and the coop inventory are cleared with it. cachedCoopId is
            // left as it was.
            var coopId = PlayerModel.MyPlayer.CoopId;
            PlayerModel.MyPlayer.CoopId = 0;
            CoopInfoUpToDate = false;
            MemberListUpToDate = false;
            HelpListUpToDate = false;
            CoopModel.RemoveCoop(coopId);
            BuffModel.RemoveBuffsByHierarchy(PELSALIA.AoK.Generated.Protobuf.BuffHierarchyType.Alliance);
            CoopInventoryModel.Clear();
        }

        public static void SetPointRecords(CoopPointsRecord[] records)
        {
            // Setting the records marks the help list fresh.
            HelpListUpToDate = true;
            CoopModel.SetPointRecords(records);
        }

        public static CoopPointsRecord[] GetPointsRecords()
        {
            return CoopModel.GetPointsRecords();
        }

        public static void SetCollectCooldown(float remainingTime)
        {
            CoopModel.SetCollectCooldown(remainingTime);
        }

        public static float GetCooldownTimestamp()
        {
            return CoopModel.GetCooldownTimestamp();
        }

        public static bool StillMemberOfCoop(long playerId)
        {
            // True only when the player id is in the own member list and that entry is kickable;
            // having no coop or no member list gives false.
            if (PlayerHasCoop() && CoopModel.MyCoop.Members != null)
            {
                for (var i = 0; i < CoopModel.MyCoop.Members.Count; i++)
                {
                    if (CoopModel.MyCoop.Members[i].PlayerId == playerId && CoopModel.MyCoop.Members[i].IsKickable)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public static void SetLastSeenCoopLevel(int level)
        {
            CoopModel.SetLastSeenCoopLevel(level);
        }

        public static void RefreshSeenCoopLevel()
        {
            CoopModel.RefreshSeenCoopLevel();
        }

        /// <summary>
        /// 0 when there is no own coop.
        /// </summary>
        public static int LeagueLevel => MyCoop?.LeagueLevel ?? 0;

        public static void SetLastSeenCoopLeagueLevel(int leagueLevel)
        {
            CoopModel.SetLastSeenCoopLeagueLevel(leagueLevel);
        }

        public static void UpdateLeagueLevel(int leagueLevel)
        {
            // Each CoopPoints league event gets the difficulty for this league level. leagueLevel
            // is 1-based, so league level 3 reads index 2, and it must be between 1 and the table
            // length.
            CoopModel.UpdateLeagueLevel(leagueLevel);
            IsLeagueLevelUpToDate = true;

            var coopPointsLeagueEvent =
                BalancingDataService.GetBalancingData<farmEventType>(11);
            var leagueEvents = LeagueModel.GetAllLeagueEvents();

            for (var i = 0; i < leagueEvents.Count; i++)
            {
                var leagueEvent = leagueEvents[i];
                if (leagueEvent.Type == FarmEventsType.CoopPoints)
                {
                    leagueEvent.Level = coopPointsLeagueEvent.difficultyLevel[leagueLevel - 1];
                }
            }
        }

        public static void ForwardMessageData(CoopMessageData[] messageData)
        {
            CoopMessageDataReceived.Dispatch(messageData);
        }

        public static event Action<CoopMessageData[]> CoopMessageDataReceived;

        /// <summary>
        /// Checks run in order, and the first failure sets both the result and the localized
        /// floatingText; for example, a player who blocks invites, asked to join a full coop, only
        /// gets the invites-disabled text. A null own role fails the permission check. On success,
        /// floatingText stays empty. The member-limit check needs MyCoop to be set.
        /// </summary>
        public static bool CanInvitePlayer(PlayerData playerToInvite, out string floatingText)
        {
            var canInvite = true;
            floatingText = string.Empty;

            if (!playerToInvite.AcceptsCoopInvites)
            {
                canInvite = false;
                floatingText = Core.Localization.Localize.Text("floatingText_coopInviteDisabled");
            }
            else if (!HasPermission(MyCoopRole, coopPermissionType.canInvite))
            {
                canInvite = false;
                floatingText = Core.Localization.Localize.Text("floatingText_onlyLeaderDeputies");
            }
            else if (playerToInvite.Level < BalancingDataService.Constants.coopUnlockLevel)
            {
                canInvite = false;
                floatingText = Core.Localization.Localize.Text("floatingText_coopInviteNotRequLevel", BalancingDataService.Constants.coopUnlockLevel);
            }
            else if (MyCoop.MemberCount >= MyCoop.MemberLimit)
            {
                canInvite = false;
                floatingText = Core.Localization.Localize.Text("floatingText_coopFull");
            }

            return canInvite;
        }

        public static event Action<long, int, int> ImprovementUpdated;
        public static event Action<CoopInvitationData> PendingCoopInvitationAdded;
        public static event Action CoopProjectUnlocked;
    }
}
