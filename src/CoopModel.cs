using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using UnityEngine;

namespace PELSALIA.AoK {

	/// <summary>
	/// Model class for the player's coop.
	/// </summary>
	public static class CoopModel {
		/// <summary>
		/// PlayerPrefs key for the highest coop level the player has already been shown. Reset to 0
		/// when the player's coop is removed.
		/// </summary>
		const string kLastSeenCoopLevelKey = "LastSeenCoopLevel";

		/// <summary>
		/// Cache of every coop seen so far, keyed by coop id. MyCoop is also stored here, so
		/// RemoveCoop can clear it too.
		/// </summary>
		static readonly Dictionary<long, CoopData> coops = new Dictionary<long, CoopData>(1);

		static CoopPointsRecord[] pointRecords;

		/// <summary>
		/// Absolute time on the TimeUtil.RealTimeSinceStartup clock, not a remaining duration.
		/// </summary>
		static float collectCooldownTimestamp;

		/// <summary>
		/// 0 means "not yet loaded"; CheckLastSeenCoopLevel then reads it from PlayerPrefs.
		/// </summary>
		static int lastSeenCoopLevel;

		static CoopInvitationData pendingCoopInvitation;

		public static event Action<CoopData> MyCoopUpdated;
		public static event Action HelpPointsUpdated;
		public static event Action<float> CooldownTimestampChanged;
		public static event Action<int> NewCoopLevelReached;
		public static event Action<int> LeagueLevelChanged;
		public static event Action<long, int, int> ImprovementUpdated;
		public static event Action<CoopInvitationData> PendingCoopInvitationAdded;

		/// <summary>
		/// Gets the current player's coop.
		/// </summary>
		/// <value>The current player's coop.</value>
		public static CoopData MyCoop { get; private set; }

		/// <summary>
		/// Gets the role of the current player.
		/// </summary>
		/// <value>The role of the current player.</value>
		public static coopRoleType MyRole { get; private set; }

		/// <summary>
		/// Gets a value indicating whether the player's role is set.
		/// </summary>
		/// <value><c>true</c> if the player's role is set; otherwise, <c>false</c>.</value>
		public static bool MyRoleIsSet { get; private set; }

		public static void SetPendingCoopInvitation(CoopInvitationData coopInvitationData) {
			pendingCoopInvitation = coopInvitationData;
			PendingCoopInvitationAdded.Dispatch(pendingCoopInvitation);
		}

		public static CoopInvitationData GetPendingCoopInvitation() {
			return pendingCoopInvitation;
		}

		/// <summary>
		/// Only the player's own coop is stored. Calls for another coop id, or before MyCoop is
		/// known, only log a warning and dispatch no event.
		/// </summary>
		public static void SetImprovement(long coopId, int improvementId, int improvementLevel) {
			if (MyCoop != null) {
				if (coopId == MyCoop.Id) {
					if (MyCoop.CoopImprovements.ContainsKey(improvementId)) MyCoop.CoopImprovements[improvementId] = improvementLevel;
					else MyCoop.CoopImprovements.Add(improvementId, improvementLevel);
					ImprovementUpdated.Dispatch(coopId, improvementId, improvementLevel);
				} else GGLog.LogWarning("Setting improvements for other coops hasn't been implemented yet!", LogMessageType.Coop);
			} else GGLog.LogWarning("We're trying to set improvement info before we have infos about our own coop!", LogMessageType.Coop);
		}

		/// <summary>
		/// Returns 0 for an unknown improvement, a foreign coop, or when MyCoop is not set yet, so
		/// callers cannot tell "level 0" from "no data".
		/// </summary>
		public static int GetImprovementLevel(long coopId, int improvementId) {
			if (MyCoop != null) {
				if (coopId == MyCoop.Id) {
					int improvementLevel;
					if (MyCoop.CoopImprovements != null && MyCoop.CoopImprovements.TryGetValue(improvementId, out improvementLevel)) return improvementLevel;
				} else GGLog.LogWarning("Getting improvements for other coops hasn't been implemented yet!", LogMessageType.Coop);
			} else GGLog.LogWarning("We're trying to get improvement info before we have infos about our own coop!", LogMessageType.Coop);
			return 0;
		}

		/// <summary>
		/// Sets the specified coop informations.
		/// </summary>
		/// <param name="coop">Coop.</param>
		public static void SetCoop(CoopData coop) {
			coops[coop.Id] = coop;
		}

		/// <summary>
		/// Sets one's coop informations.
		/// </summary>
		/// <param name="coop">Coop.</param>
		/// <param name="myPlayerId">My player identifier.</param>
		public static void SetMyCoop(CoopData coop, long myPlayerId) {
			// MyCoop is assigned before CheckLastSeenCoopLevel runs, because that check reads
			// MyCoop.Level.
			MyCoop = coop;
			if (coop != null) {
				coops[coop.Id] = coop;
				// The role is only written when a member matches myPlayerId. Otherwise MyRole and
				// MyRoleIsSet keep their earlier values.
				for (var i = 0; i < coop.Members.Count; i++) {
					var member = coop.Members[i];
					if (member.PlayerId == myPlayerId) {
						MyRole = member.Role;
						MyRoleIsSet = true;
					}
				}
			}
			// The level check runs before MyCoopUpdated, so NewCoopLevelReached listeners fire
			// first.
			CheckLastSeenCoopLevel();
			MyCoopUpdated.Dispatch(coop);
		}

		/// <summary>
		/// Gets the coop with the specified identifier.
		/// </summary>
		/// <returns>The coop.</returns>
		/// <param name="coopId">Coop identifier.</param>
		public static CoopData GetCoop(long coopId) {
			CoopData coop;
			coops.TryGetValue(coopId, out coop);
			return coop;
		}

		/// <summary>
		/// Removes the coop with the specified identifier.
		/// </summary>
		/// <param name="coopId">Coop identifier.</param>
		public static void RemoveCoop(long coopId) {
			if (coops.ContainsKey(coopId))
			{
				coops.Remove(coopId);
				// Only removing the player's own coop resets the seen levels, so a newly joined
				// coop starts fresh and is not compared with the old coop's level.
				if (MyCoop != null && MyCoop.Id == coopId)
				{
					MyCoop = null;
					SetLastSeenCoopLevel(0);
					SetLastSeenCoopLeagueLevel(0);
					MyCoopUpdated.Dispatch(null);
				}
			}
		}

		/// <summary>
		/// Sets the list of records for coop help points.
		/// </summary>
		/// <param name="records">Records.</param>
		public static void SetPointRecords(CoopPointsRecord[] records) {
			pointRecords = records;
			HelpPointsUpdated.Dispatch();
		}

		/// <summary>
		/// Gets the list of records for coop points.
		/// </summary>
		/// <returns>The points records.</returns>
		public static CoopPointsRecord[] GetPointsRecords() {
			return pointRecords;
		}

		/// <summary>
		/// Sets the cooldown time for collecting help points.
		/// </summary>
		/// <param name="remainingTime">Remaining time.</param>
		public static void SetCollectCooldown(float remainingTime) {
			// Converts a remaining duration into an absolute timestamp, for example now 100 s + 30
			// s remaining gives 130.
			collectCooldownTimestamp = TimeUtil.RealTimeSinceStartup + remainingTime;
			CooldownTimestampChanged.Dispatch(collectCooldownTimestamp);
		}

		/// <summary>
		/// Gets the cooldown timestamp.
		/// </summary>
		/// <returns>The cooldown timestamp.</returns>
		public static float GetCooldownTimestamp() {
			return collectCooldownTimestamp;
		}

		/// <summary>
		/// On the first call the stored level is loaded. If none was stored, it is seeded with the
		/// current level, so joining or installing does not announce a level-up. The announcement
		/// repeats on every call until SetLastSeenCoopLevel raises the stored value.
		/// </summary>
		static void CheckLastSeenCoopLevel() {
			if (lastSeenCoopLevel == 0) {
				lastSeenCoopLevel = PlayerPrefs.GetInt(kLastSeenCoopLevelKey, 0);
				if (lastSeenCoopLevel == 0 && MyCoop != null) {
					PlayerPrefs.SetInt(kLastSeenCoopLevelKey, MyCoop.Level);
					lastSeenCoopLevel = MyCoop.Level;
				}
			}
			if (MyCoop != null && lastSeenCoopLevel < MyCoop.Level) NewCoopLevelReached.Dispatch(MyCoop.Level);
		}

		public static void SetLastSeenCoopLevel(int level) {
			// The stored value can only grow, except 0, which is a reset. For example, with 5
			// stored, a call with 3 is ignored and a call with 7 stores 7.
			if (level == 0 || lastSeenCoopLevel < level) {
				lastSeenCoopLevel = level;
				PlayerPrefs.SetInt(kLastSeenCoopLevelKey, lastSeenCoopLevel);
				PlayerPrefs.Save();
			}
		}

		public static void SetLastSeenCoopLeagueLevel(int leagueLevel) {
			PlayerPrefs.SetInt("LastCoopLeagueLevel", leagueLevel);
			PlayerPrefs.Save();
		}

		public static void RefreshSeenCoopLevel() {
			CheckLastSeenCoopLevel();
		}

		/// <summary>
		/// Requires MyCoop to be set, because MyCoop is dereferenced without a check. The event
		/// only fires on an actual change.
		/// </summary>
		public static void UpdateLeagueLevel(int leagueLevel) {
			if (MyCoop.LeagueLevel != leagueLevel) {
				MyCoop.LeagueLevel = leagueLevel;
				LeagueLevelChanged.Dispatch(leagueLevel);
			}
			
		}
	}


}
