using System;
using System.Collections.Generic;
using System.Linq;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using JetBrains.Annotations;
using UnityEngine;

namespace PELSALIA.AoK
{
	/// <summary>
	/// Static store of the current subscriptions and bought subscription ids; change events are
	/// raised from here.
	/// </summary>
	public static class SubscriptionsModel
	{
		private static List<SubscriptionData> currentSubscriptionDatas;
		private static int[] boughtSubscriptionIds;

		public static event Action SubscriptionDataSet;
		public static event Action SubscriptionDataChanged;

		/// <summary>
		/// returns the currently active subscriptions and their buffs that are active
		/// </summary>
		/// <returns></returns>
		public static SubscriptionData[] GetSubscriptionsWithActiveBuffs()
		{
			// Returns a copy, or null before any data has been set.
			return currentSubscriptionDatas?.ToArray();
		}
		
		/// <summary>
		/// sets all subscriptions
		/// </summary>
		/// <param name="subscriptionDatas"></param>
		public static void SetSubcriptionDatas(IEnumerable<SubscriptionData> subscriptionDatas)
		{
			// The input is copied into a new list, so later changes to the caller's collection
			// have no effect here.
			currentSubscriptionDatas = new List<SubscriptionData>(subscriptionDatas);
			SubscriptionDataSet.Dispatch();
		}

		/// <summary>
		/// updates bought subscriptions
		/// </summary>
		/// <param name="boughtSubscriptions"></param>
		public static void SetBoughtSubscriptionIds(int[] boughtSubscriptions)
		{
			boughtSubscriptionIds = boughtSubscriptions;
		}

		/// <summary>
		/// returns a list of bought subscriptions
		/// </summary>
		/// <returns></returns>
		public static IEnumerable<int> GetBoughtSubscriptions()
		{
			// Null until SetBoughtSubscriptionIds has been called.
			return boughtSubscriptionIds;
		}

		/// <summary>
		/// returns whether at least one active subscription is expired
		/// </summary>
		/// <returns></returns>
		public static bool IsAnySubscriptionExpired()
		{
			// Throws if called before any subscription data has been set.
			for (int i = 0; i < currentSubscriptionDatas.Count; i++)
			{
				if (SubscriptionsService.IsSubscriptionExpired(currentSubscriptionDatas[i]))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// should be called when a single subscription is updated
		/// </summary>
		/// <param name="newSubscriptionDatas"></param>
		public static void ChangeSubscriptionData(IEnumerable<SubscriptionData> newSubscriptionDatas)
		{
			// Without existing data the incoming set replaces everything, which also raises
			// SubscriptionDataSet.
			if (currentSubscriptionDatas != null && currentSubscriptionDatas.Count > 0)
			{
				foreach (SubscriptionData newSubscriptionData in newSubscriptionDatas)
				{
					bool subscriptionFound = false;
					for (int i = 0; i < currentSubscriptionDatas.Count; i++)
					{
						SubscriptionData currentSubscriptionData = currentSubscriptionDatas[i];
						// Entries are matched by OrderId; a stored entry that has already expired
						// is removed instead of being replaced by the new data.
						if (currentSubscriptionData.OrderId.Equals(newSubscriptionData.OrderId))
						{
							if (SubscriptionsService.IsSubscriptionExpired(currentSubscriptionData))
							{
								currentSubscriptionDatas.RemoveAt(i);
							}
							else
							{
								currentSubscriptionDatas[i] = newSubscriptionData;
							}
							subscriptionFound = true;
							break;
						}

					}

					if (!subscriptionFound)
					{
						// An OrderId not stored yet is appended.
						currentSubscriptionDatas.Add(newSubscriptionData);
					}
				}
			}
			else
			{
				SetSubcriptionDatas(newSubscriptionDatas);
			}

			SubscriptionDataChanged.Dispatch();
		}

		/// <summary>
		/// returns the first subscription that is not expired, otherwise the last one, default if there are none
		/// </summary>
		/// <returns></returns>
		public static SubscriptionData GetFirstActiveSubscription()
		{
			// If none is still running, the last entry is returned; with an empty list this is
			// default, whose OrderId the service treats as invalid.
			SubscriptionData resultSubscription = default;

			for (int i = 0; i < currentSubscriptionDatas.Count; i++)
			{
				resultSubscription = currentSubscriptionDatas[i];
				// Only the end time is compared here, so a subscription inside its grace period
				// does not count as active.
				if (resultSubscription.EndTimeStamp - TimeUtil.RealTimeSinceStartup > 0)
				{
					return resultSubscription;
				}
			}
			
			return resultSubscription;
		}

		/// <summary>
		/// checks if a given buffid is in any of the given active subscriptions
		/// </summary>
		/// <param name="buffId"></param>
		/// <returns></returns>
		public static bool IsBuffIncludedInActiveSubscription(int buffId)
		{
			for (int i = 0; i < currentSubscriptionDatas.Count; i++)
			{
				SubscriptionData subscriptionData = currentSubscriptionDatas[i];
				// Subscriptions in their grace period are not expired, so their buffs still count.
				if (SubscriptionsService.IsSubscriptionExpired(subscriptionData))
				{
					continue;
				}
				
				subscriptionStageType subscriptionStageType = SubscriptionsService.GetSubscriptionStageBalancingData(subscriptionData.TypeId, subscriptionData.SubscriptionStage);
				
				// A stage with no balancing entry contributes no buffs.
				if (subscriptionStageType != null)
				{
					subscriptionBuffType[] subscriptionBuffs = subscriptionStageType.subscriptionBuff;
					foreach (subscriptionBuffType subscriptionBuffType in subscriptionBuffs)
					{
						if (subscriptionBuffType.buffId == buffId)
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		private static void PrintAllActiveSubscriptions()
		{
			string subscriptionsText = string.Empty;
			for (int i = 0; i < currentSubscriptionDatas.Count; i++)
			{
				subscriptionsText += string.Format("{0}\n", currentSubscriptionDatas[i].ToString());
			}
		}
	}
}
