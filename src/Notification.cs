/*
 * Schedules local push notifications when the app pauses or quits, and cancels them when it
 * resumes. Initialize installs the core notification module once, enables it and hooks the pause,
 * quit and resume events. On pause or quit, each Set method checks its own game state. When a
 * timer is running, it schedules a delayed notification with a fixed id and records that id in
 * currentNotifications. On resume every recorded id is cancelled and the list is emptied. Nothing
 * is scheduled while the notifications setting is off.
 */
using System.Collections.Generic;
using Core;
using Core.Commons.Modularity;
using Core.PushNotifications;
using PELSALIA.AoK.Generated.Balancing;
using Core.Localization;
using PELSALIA.AoK.Generated.Protobuf;
using UnityEngine;

namespace PELSALIA.AoK
{
	public static class Notification
	{
		internal static INotificationService coreNotificationService;
		private static string title;
		private static bool isInitialized;

		/// <summary>
		/// Holds the ids scheduled since the last resume; OnResumed cancels only these, so every
		/// schedule call must add its id here.
		/// </summary>
		private static readonly List<int> currentNotifications = new List<int>();

		public static IPromise Initialize()
		{
			// The loading state is set even on repeat calls, and those calls return a promise that
			// is already resolved.
			LoadingService.SetCurrentState(InitializationStep.Notifications);

			var promise = new Promise();

			if (isInitialized)
			{
				promise.Resolve();
				return promise;
			}

			title = Application.productName;
			var moduleManager = Modularity.GetModuleManager();
			moduleManager.Install<CoreNotificationsModule>();
			moduleManager.InitializeModule<CoreNotificationsModule>();
			coreNotificationService = Modularity.GetService<INotificationService>();
			coreNotificationService.Enable();

			// These are subscribed only inside the first-run branch, so each handler is attached
			// once.
			UnityEventHook.Paused += OnPaused;
			UnityEventHook.Quitting += OnQuit;
			UnityEventHook.Resumed += OnResumed;

			promise.Resolve();
			isInitialized = true;

			return promise;
		}

		private static void ScheduleNotifications()
		{
			if (!SettingsService.GetSetting(GameSettings.SettingsNotifactions))
			{
				return;
			}

			// Production and construction timers are read only when a farm is loaded.
			if (FarmService.CurrentFarm != null)
			{
				SetProductionNotifications();
				SetConstructionNotifications();
			}

			SetCoopHelpNotification();
			SetWaterTowerNotification();
			SetDogFreeTreatNotification();
			SetRetentionNotifications();
			SetBalloonNotification();
			SetFacebookPointsNotification();
			SetOrcHuntNotifications();
		}

		private static void SetFacebookPointsNotification()
		{
			// Reads the point-send cooldown only when that service is initialized; otherwise 0
			// skips the notification.
			var remainingCD = FacebookService.IsInitialized ? FacebookService.GetRemainingPointSendCooldownTime() : 0f;
			if (remainingCD > 0)
			{
				// The delay is the cooldown truncated to a whole number by the long cast.
				coreNotificationService.ScheduleDelayedLocalNotification(Core.Localization.Localize.Text("localNotification_sendLoyaltyPoints"),
					(long) remainingCD, title, 0, 150);
				currentNotifications.Add(150);
			}
		}

		private static void SetBalloonNotification()
		{
			// Only a balloon in cooldown with time left gets a notification.
			if (BalloonService.Phase != BalloonPhase.Cooldown || BalloonService.RemainingTime <= 0)
			{
				return;
			}
			float remainingCD = BalloonService.RemainingTime;
			coreNotificationService.ScheduleDelayedLocalNotification(Core.Localization.Localize.Text("localNotification_newBalloon"),
				(long) remainingCD, title, 0, 130);
			currentNotifications.Add(130);
		}

		private static void SetRetentionNotifications()
		{
			if (BalancingDataService.Constants == null) return;

			int[] comebackNotifications = BalancingDataService.Constants.comebackNotificationDurations;
			if (comebackNotifications == null) return;

			// Each configured duration gets its own text key and id: index 0 uses key suffix 1 and
			// id 70, and index 1 uses suffix 2 and id 71.
			for (var i = 0; i < comebackNotifications.Length; i++)
			{
				int notificationTime = comebackNotifications[i];

				coreNotificationService.ScheduleDelayedLocalNotification(Core.Localization.Localize.Text("localNotification_comeBack" + (i + 1)),
					notificationTime, title, 0, 70 + i);
				currentNotifications.Add(70 + i);
			}
		}

		private static void SetDogFreeTreatNotification()
		{
			if (FarmService.CurrentFarm == null)
			{
				return;
			}

			float remainingTime = PlayerService.GetRemainingTimeToResetLimittedAction(
				LimitedActionType.Doghouse);
			if (remainingTime <= 0)
			{
				return;
			}

			coreNotificationService.ScheduleDelayedLocalNotification(Core.Localization.Localize.Text("localNotification_dogTreatAvailable"),
				(long) remainingTime, title, 0, 60);
			currentNotifications.Add(60);
		}

		private static void SetWaterTowerNotification()
		{
			// skip water tower notification if the player didn't reach the daily max
			if (!PlayerService.IsActionLimitReached(LimitedActionType.WaterTower))
			{
				return;
			}

			float remainingTime = PlayerService.GetRemainingTimeToResetLimittedAction(
				LimitedActionType.WaterTower);
			coreNotificationService.ScheduleDelayedLocalNotification(Core.Localization.Localize.Text("localNotification_collectMana"),
				(long) remainingTime, title, 0, 50);
			currentNotifications.Add(50);
		}

		private static void SetCoopHelpNotification()
		{
			if (!CoopService.PlayerHasCoop())
			{
				return;
			}
			// The cooldown timestamp minus the time since startup gives the time left; a cooldown
			// that is already over schedules nothing.
			float remainingTime = CoopService.GetCooldownTimestamp() -
								  TimeUtil.RealTimeSinceStartup;
			if (remainingTime <= 0)
			{
				return;
			}

			coreNotificationService.ScheduleDelayedLocalNotification(Core.Localization.Localize.Text("localNotification_sendLoyaltyPoints"),
				(long) remainingTime, title, 0, 40);
			currentNotifications.Add(40);
		}

		private static void SetConstructionNotifications()
		{
			BuildingData constructionBuilding = BuildingService.GetConstructionBuilding(true, FarmsType.MainFarm);
			if (constructionBuilding == null)
			{
				return;
			}

			var constructionData =
				BuildingService.GetConstructionData(true, FarmsType.MainFarm, constructionBuilding.BuildingId);
			// Upgrading and constructing use different texts and ids (30 and 20); any other state
			// schedules nothing.
			if (constructionData.BuildingState == BuildingState.Upgrading)
			{
				coreNotificationService.ScheduleDelayedLocalNotification(Core.Localization.Localize.Text("localNotification_upgradeCompleted"),
					(long) constructionData.RemainingTime.RemainingTime, title, 0, 30);
				currentNotifications.Add(30);
			}
			else if (constructionData.BuildingState == BuildingState.Constructing)
			{
				coreNotificationService.ScheduleDelayedLocalNotification(Core.Localization.Localize.Text("localNotification_constructionCompleted"),
					(long) constructionData.RemainingTime.RemainingTime, title, 0, 20);
				currentNotifications.Add(20);
			}
		}

		private static void SetProductionNotifications()
		{
			// Uses the entry that GetShortestProductionDataByFarmType returns; a null result
			// schedules nothing.
			ProductionData productionData = ProductionService.GetShortestProductionDataByFarmType(
				true,
				FarmsType.MainFarm);
			if (productionData != null)
			{
				coreNotificationService.ScheduleDelayedLocalNotification(Core.Localization.Localize.Text("localNotification_productionReady"),
					(long) productionData.RemainingTime.RemainingTime, title, 0, 10);
				currentNotifications.Add(10);
			}
		}
		
		private static void SetOrcHuntNotifications()
		{
			// Continues only when balancing constants exist and the OrcHuntNotificationDisable
			// restriction check returns true.
			if (BalancingDataService.Constants == null || !FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.OrcHuntNotificationDisable))
			{
				return;
			}

			// Also skips when the hunt itself is restricted, when no main-farm expansion can be
			// unlocked, or when the action limit is reached.
			if (FeatureRestrictionService.IsFeatureRestricted(RestrictedFeature.OrcHunt) ||
				!ExpansionService.HasUnlockableExpansions(true, FarmsType.MainFarm)
				|| OrcHuntService.HasReachedActionLimit)
			{
				return;
			}

			var remainingCD = OrcHuntService.GetSpawnDelay;
			coreNotificationService.ScheduleDelayedLocalNotification(Core.Localization.Localize.Text("localNotification_orcHunt"),
				(long) remainingCD, title, 0, 180);
			currentNotifications.Add(180);
		}

		private static void OnResumed(float time)
		{
			// Cancels every recorded id, then clears the list so the next pause starts empty.
			foreach (int t in currentNotifications)
			{
				coreNotificationService.CancelLocalNotification(t);
			}

			currentNotifications.Clear();
		}

		private static void OnPaused(float time)
		{
			// Pausing and quitting run the same scheduling pass.
			ScheduleNotifications();
		}

		private static void OnQuit()
		{
			ScheduleNotifications();
		}
	}
}
