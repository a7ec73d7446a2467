/*
 * Static facade over SubscriptionsModel: it forwards setters and queries and re-raises the model's
 * change event. Expiry, grace period and buy eligibility compare end timestamps with
 * TimeUtil.RealTimeSinceStartup, using the grace length and level reset timer from balancing
 * constants. Queries without an argument work on GetFirstActiveSubscription, the first unexpired
 * entry or else the last one. On a silent reconnect it asks the server for subscription info only
 * when some end time has passed, then requests player info if something is expired or nothing is
 * left.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using JetBrains.Annotations;
using UnityEngine;

namespace PELSALIA.AoK
{
	public static class SubscriptionsService
	{
		public static event Action SubscriptionDataChanged;

		public const string kFreeTrialSuffix = "_freeTrial";

		/// <summary>
		/// Runs before the first use of this class and forwards every model change to this class's
		/// own event, so listeners only need to subscribe here.
		/// </summary>
		static SubscriptionsService()
		{
			SubscriptionsModel.SubscriptionDataChanged += () => SubscriptionDataChanged.Dispatch();
		}

		public static void SetBoughtSubscriptionIds(int[] boughtSubscriptions)
		{
			SubscriptionsModel.SetBoughtSubscriptionIds(boughtSubscriptions);
		}

		public static void SetSubcriptionDatas(IEnumerable<SubscriptionData> subscriptionDatas)
		{
			SubscriptionsModel.SetSubcriptionDatas(subscriptionDatas);
		}

		public static void ChangeSubscriptionData(IEnumerable<SubscriptionData> newSubscriptionDatas)
		{
			SubscriptionsModel.ChangeSubscriptionData(newSubscriptionDatas);
		}

		[UsedImplicitly] private static bool IsAnySubscriptionExpired()
		{
			return SubscriptionsModel.IsAnySubscriptionExpired();
		}

		/// <summary>
		/// Returns the active subscription or the default one.
		/// </summary>
		/// <returns></returns>
		public static SubscriptionData GetFirstActiveSubscription()
		{
			return SubscriptionsModel.GetFirstActiveSubscription();
		}

		private static SubscriptionData[] GetSubscriptionsWithActiveBuffs()
		{
			return SubscriptionsModel.GetSubscriptionsWithActiveBuffs();
		}

		/// <summary>
		/// returns true if the player does not have an entry in the bought subscription list
		/// </summary>
		/// <param name="subscriptionId"></param>
		/// <returns></returns>
		public static bool HasFreeTrial(int subscriptionId)
		{
			// A subscription id counts as already used if it is in the bought list or is the type
			// of any currently stored subscription; only when neither holds is a free trial
			// offered.
			IEnumerable<int> boughtSubscriptions = SubscriptionsModel.GetBoughtSubscriptions();

			foreach (int boughtSubscription in boughtSubscriptions)
			{
				if (boughtSubscription == subscriptionId)
				{
					return false;
				}
			}
			
			// also check if subscription is currently active
			SubscriptionData[] subscriptionDatas = SubscriptionsModel.GetSubscriptionsWithActiveBuffs();
			if (subscriptionDatas != null && subscriptionDatas.Length > 0)
			{
				foreach (var subscriptionData in subscriptionDatas)
				{
					if (subscriptionData.TypeId == subscriptionId)
					{
						return false;
					}
				}
			}

			return true;
		}
		

		/// <summary>
		/// returns the stage of the currently active subscription. returns 1 if no subscription is active.
		/// </summary>
		/// <returns></returns>
		public static int GetCurrentSubscriptionStage()
		{
			SubscriptionData subscriptionData = SubscriptionsService.GetFirstActiveSubscription();

			// Data without an order id counts as no subscription, which reports stage 1.
			return string.IsNullOrEmpty(subscriptionData.OrderId) ? 1 : subscriptionData.SubscriptionStage;
		}

		public static bool CanBuySubscription()
		{
			SubscriptionData subscriptionData = GetFirstActiveSubscription();
			return CanBuySubscription(subscriptionData);
		}

		/// <summary>
		/// Buying is allowed when there is no valid subscription, or when the existing one is
		/// expired or inside its grace period.
		/// </summary>
		private static bool CanBuySubscription(SubscriptionData data)
		{
			if (!IsValidSubscription(data))
			{
				return true;
			}

			return IsSubscriptionExpired(data) || IsInGracePeriod(data);
		}

		public static bool IsValidSubscription(SubscriptionData data)
		{
			return !string.IsNullOrEmpty(data.OrderId);
		}
		
		/// <summary>
		/// Looks only at raw end times and ignores the grace period, so a subscription in grace
		/// still triggers a refresh.
		/// </summary>
		private static bool NeedsDataUpdate()
		{
			SubscriptionData[] subscriptionDatas = GetSubscriptionsWithActiveBuffs();

			if (subscriptionDatas != null)
			{
				for (int i = 0; i < subscriptionDatas.Length; i++)
				{
					if (subscriptionDatas[i].EndTimeStamp < TimeUtil.RealTimeSinceStartup)
					{
						return true;
					}
				}
			}

			return false;
		}

		public static bool IsSubscriptionExpired(SubscriptionData data)
		{
			// Expired means valid, past its end time and not in the grace period; data without an
			// order id never counts as expired.
			return IsValidSubscription(data) && data.EndTimeStamp < TimeUtil.RealTimeSinceStartup && !IsInGracePeriod(data);
		}

		private static bool IsInGracePeriod()
		{
			SubscriptionData data = SubscriptionsService.GetFirstActiveSubscription();
			return IsInGracePeriod(data);
		}

		/// <summary>
		/// In grace when the end time has passed by less than the grace length and the last update
		/// was neither a cancellation nor an expiry. With a grace of 3600 s and an end 500 s ago,
		/// remaining time is -500 and the subscription is in grace; 4000 s ago it is not.
		/// </summary>
		private static bool IsInGracePeriod(SubscriptionData data)
		{
			int gracePeriodInSeconds = BalancingDataService.Constants.subscriptionGracePeriodInSeconds;

			if (!IsValidSubscription(data))
			{
				return false;
			}

			float remainingTime = data.EndTimeStamp - TimeUtil.RealTimeSinceStartup;
			
			return data.LastUpdateEvent != SubscriptionUpdateEvent.SubscriptionCanceled
			       && data.LastUpdateEvent != SubscriptionUpdateEvent.SubscriptionExpired
			       && remainingTime < 0
				   && Math.Abs(remainingTime) < gracePeriodInSeconds;
		}

		/// <summary>
		/// Remaining grace seconds for the first active subscription: with a grace of 3600 s and an
		/// end 500 s ago this returns 3100; outside the grace period it returns 0.
		/// </summary>
		public static float GetRemainingGracePeriodTime()
		{
			if (IsInGracePeriod())
			{
				SubscriptionData data = SubscriptionsService.GetFirstActiveSubscription();
				float remainingTime = data.EndTimeStamp - TimeUtil.RealTimeSinceStartup;
				int gracePeriodInSeconds = BalancingDataService.Constants.subscriptionGracePeriodInSeconds;
				return gracePeriodInSeconds - Math.Abs(remainingTime);
			}

			return 0;
		}

		/// <summary>
		/// Reset timer minus the absolute distance to the end time, with no check of expiry: with a
		/// timer of 7200 s and an end 1000 s away in either direction it returns 6200.
		/// </summary>
		public static float GetRemainingTimeUntilReset()
		{
			SubscriptionData data = SubscriptionsService.GetFirstActiveSubscription();
			float remainingTime = data.EndTimeStamp - TimeUtil.RealTimeSinceStartup;
			int levelResetTimeInSeconds = BalancingDataService.Constants.subscriptionLevelResetTimerInSeconds;
			return levelResetTimeInSeconds - Math.Abs(remainingTime);
		}

		/// <summary>
		/// checks if a given buffid is in any of the given active subscriptions
		/// </summary>
		/// <param name="buffId"></param>
		/// <returns></returns>
		public static bool IsBuffIncludedInActiveSubscription(int buffId)
		{
			return SubscriptionsModel.IsBuffIncludedInActiveSubscription(buffId);
		}

		public static void UpdateSubscriptionOnSilentReconnect()
		{
			if (NeedsDataUpdate())
			{
				// OnSubscriptionInfoSilentReconnectSuccess is passed as the callback of this
				// request.
				SubscriptionInfoServerAction.Send(PlayerService.MyPlayerId, OnSubscriptionInfoSilentReconnectSuccess);
			}
		}
		
		private static void OnSubscriptionInfoSilentReconnectSuccess()
		{
			SubscriptionData[] subscriptionDatas = GetSubscriptionsWithActiveBuffs();
			// Player info is requested again when a stored subscription is expired or none remain.
			if (IsAnySubscriptionExpired() || subscriptionDatas.Length <= 0)
			{
				PlayerInfoServerAction.Send(PlayerService.MyPlayerId);
			}
		}

		/// <summary>
		/// Returns the first stage of the subscription type whose level is specified and equals
		/// subscriptionStage; null when the type or such a stage is not found.
		/// </summary>
		public static subscriptionStageType GetSubscriptionStageBalancingData(int subscriptionId, int subscriptionStage)
		{
			subscriptionType subscriptionType = BalancingDataService.GetBalancingData<subscriptionType>(subscriptionId);

			if (subscriptionType != null)
			{
				subscriptionStageType[] subscriptionStageTypes = subscriptionType.subscriptionStage;
				foreach (subscriptionStageType subscriptionStageType in subscriptionStageTypes)
				{
					if (subscriptionStageType.levelSpecified && subscriptionStageType.level == subscriptionStage)
					{
						return subscriptionStageType;
					}
				}
			}

			return null;
		}
	}
}
