using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Protobuf;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Turns server coop messages into local CoopData, members and point records.
    /// </summary>
    public static class CoopFactory
    {
        /// <summary>
        /// Builds a single Coop based upon the response message
        /// Existing coop data can be updated
        /// </summary>
        /// <param name="coopParam">message which is used to overwrite CoopData</param>
        /// <param name="updateEntry">optional, if supplied data in this class will be updated from message instead of creating a new <see cref="CoopData"/> instance</param>
        /// <returns>Coop of Player</returns>
        public static CoopData Build(CoopParam coopParam, CoopData updateEntry = null)
        {
            CoopData result = updateEntry ?? new CoopData();
            // Seconds since the Unix epoch, truncated to int; times in the message are treated as
            // ages subtracted from now.
            int nowTimeStamp = (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
            result.Id = coopParam.Id;
            result.Name = coopParam.Name;
            result.Description = coopParam.Description;
            result.InternalNotice = coopParam.InternalNotice;
            // CreationTime is taken as an age in seconds, so FoundTimestamp becomes an absolute
            // time, e.g. now 1000 and age 300 gives 700.
            result.FoundTimestamp = nowTimeStamp - coopParam.CreationTime;
            result.JoinPolicy = (PELSALIA.AoK.Generated.Protobuf.CoopJoinPolicyType)coopParam.JoinPolicy;
            result.LanguageCode = coopParam.Language;
            result.MemberCount = coopParam.MemberCount;
            result.MemberLimit = coopParam.MemberLimit;
            result.RequiredLevel = coopParam.MinLevel;
            // Marks when this data arrived, in time since startup rather than wall clock.
            result.DataTimestamp = TimeUtil.RealTimeSinceStartup;
            result.Xp = coopParam.Xp; // Add Xp
            result.Level = CoopService.GetLevel(coopParam.Xp); // Add Level

            // The member list is only created here, never filled; BuildMemberList fills it.
            if (result.Members == null)
            {
                result.Members = new List<CoopMember>(coopParam.MemberCount);
            }

            return result;
        }

        public static void BuildMemberList(CoopData coop, IList<CoopMemberParam> members)
        {
            // An existing list is cleared and reused, so references held elsewhere see the rebuilt
            // members.
            if (coop.Members == null) // Build memberList only once
            {
                // Coop object doesnt exist yet on client
                coop.Members = new List<CoopMember>(members?.Count ?? 0);
            }
            else
            {
                coop.Members.Clear();
            }

            int nowTimeStamp = (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
            if (members != null && members.Count > 0)
            {
                long myPlayerId = PlayerService.MyPlayerId;
                // myRole is looked up from our own entry before any member is built.
                coopRoleType myRole = null;
                for (int myIndex = 0; myIndex < members.Count; myIndex++)
                {
                    if (members[myIndex].PlayerId == myPlayerId)
                    {
                        myRole = CoopService.GetRoleById(members[myIndex].Role);
                        break;
                    }
                }
                for (int currentMemberIndex = 0; currentMemberIndex < members.Count; currentMemberIndex++)
                {
                    if (members[currentMemberIndex].PlayerId == myPlayerId)
                    {
                        myRole = CoopService.GetRoleById(members[currentMemberIndex].Role);
                    }

                    CoopMember newMember = BuildMember(myRole, members[currentMemberIndex], nowTimeStamp);
                    if (newMember != null)
                    {
                        newMember.IsInMyCoop = CoopService.MyCoopId == coop.Id;
                        // ListIndex keeps the server order even when a member is skipped.
                        newMember.ListIndex = currentMemberIndex;
                        coop.Members.Add(newMember);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a single Member based upon the response message
        /// </summary>
        /// <param name="myRole">coop.Role of MyPlayer</param>
        /// <param name="memberParam">message which is used to build CoopMember</param>
        /// <returns>the CoopMember for that specified memberParam</returns>
        private static CoopMember BuildMember(coopRoleType myRole, CoopMemberParam memberParam, int nowTimeStamp)
        {
            coopRoleType role = CoopService.GetRoleById(memberParam.Role);
            var newCoopMember = new CoopMember
            {
                PlayerProfilePictureId = memberParam.ProfilePictureId,
                JoinTimeStamp = nowTimeStamp - memberParam.JoinTime,
                LP = memberParam.Lp,
                Name = memberParam.Name,
                PlayerId = memberParam.PlayerId,
                Role = role,
                Permissions = CoopService.GetPermissions(role),
                XP = memberParam.Xp,
                TimeSinceLastLoginInSeconds = (memberParam.PlayerId == PlayerService.MyPlayerId) ? 0 : memberParam.LoginTime,
                DonatedAmount = memberParam.Donation,
                SecondsUntilCoopProjectAccess = TimeUtil.RealTimeSinceStartup + memberParam.SecondsUntilCoopProjectAccess
            };
            var myCoopId = CoopService.MyCoopId;
            newCoopMember.IsKickable = CoopService.CanKickTarget(myRole, myCoopId, newCoopMember);
            // We don't remove the role option since it looks nicer
            CoopService.CanChangeRankTarget(myRole, myCoopId, newCoopMember);
            return newCoopMember;
        }

        /// <summary>
        /// Builds a single point record based upon the response message
        /// </summary>
        /// <param name="pointsParam">message which is used to build CoopMember</param>
        /// <returns>the CoopPointsRecord for that specified pointsParam</returns>
        public static CoopPointsRecord BuildPointsRecord(CoopMemberPointsParam pointsParam)
        {
            return new CoopPointsRecord
            {
                Name = pointsParam.Name,
                Lp = pointsParam.Amount,
                PlayerId = pointsParam.PlayerId
            };
        }

        /// <summary>
        /// Builds a record not tied to a player, e.g. the project points entry.
        /// </summary>
        public static CoopPointsRecord BuildPointsRecord(long points, CoopPointsRecord.CustomPointsType customType)
        {
            return new CoopPointsRecord
            {
                CustomType = customType,
                Lp = points
            };
        }
    }
}
