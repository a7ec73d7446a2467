/*
 * Tracks the shortest running production or construction time on the main farm. A single timer
 * fires when that time runs out, and an event signals that the value changed.
 */
using System;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
	public static partial class FarmProgressInfoService
	{
		public static event Action MainFarmShortestProgressTimeChanged;

		private static readonly DefaultTimer mainTimer;

		static FarmProgressInfoService()
		{
			mainTimer = new DefaultTimer("Main Ship Info Bubble");
		}

		private static void UpdateShortestMainTime()
		{
			SetMainFarmShortestTime(CalculateShortestProgressTime(FarmsType.MainFarm));
		}

		private static ProgressTime CalculateShortestProgressTime(FarmsType farm)
		{
			// The true argument requests the local player's buildings.
			BuildingData[] buildings = BuildingGroundModel.GetAllBuildings(true, farm);
			if (buildings == null)
			{
				return null;
			}

			// If no building has a timer, this stays float.MaxValue and is returned as is.
			float smallestTime = float.MaxValue;
			for (int i = 0; i < buildings.Length; i++)
			{
				BuildingData building = buildings[i];
				ProductionData productionData = ProductionService.GetProductionData(building.IsMyPlayer, building.FarmType, building.BuildingId);
				// The null-conditional covers both a missing production entry and a missing
				// remaining time.
				if ((productionData?.RemainingTime) != null)
				{
					float newTime = productionData.RemainingTime.RemainingTime;
					if (newTime <= 0)
					{
						// Any finished timer ends the scan at once, since nothing can be shorter
						// than zero.
						return productionData.RemainingTime;
					}

					if (newTime < smallestTime)
					{
						smallestTime = newTime;
					}
				}

				ConstructionData constructionData = BuildingService.GetConstructionData(building.IsMyPlayer, building.FarmType, building.BuildingId);
				if (constructionData == null)
				{
					continue;
				}

				// Construction timers count only while the building is constructing or upgrading.
				if (building.BuildingState == BuildingState.Constructing || building.BuildingState == BuildingState.Upgrading)
				{
					if (constructionData.RemainingTime != null)
					{
						float newTime = constructionData.RemainingTime.RemainingTime;
						if (newTime <= 0)
						{
							return constructionData.RemainingTime;
						}

						if (newTime < smallestTime)
						{
							smallestTime = newTime;
						}
					}
				}
			}

			// With timers of 30 and 12 seconds and none finished, the result is ProgressTime(12,
			// 12).
			return new ProgressTime(smallestTime, smallestTime);
		}

		private static void SetShortestTime(ref ProgressTime progressTime, DefaultTimer timer, Action onComplete, Action onChanged)
		{
			// A null or finished time cancels the timer instead of scheduling it, yet onChanged is
			// still dispatched.
			if (progressTime != null && progressTime.RemainingTime > 0)
			{
				// The end stamp is on the real-time-since-startup clock: 12 seconds left at 100
				// gives 112.
				timer.UpdateEndTimeStamp(progressTime.RemainingTime + TimeUtil.RealTimeSinceStartup);
				timer.UpdateCallback(onComplete);

				TimeService.UpdateScheduledTimer(timer);
			}
			else
			{
				TimeService.CancelTimer(timer);
			}

			onChanged.Dispatch();
		}

		public static bool TryGetShortestMainFarmTime(out ProgressTime progressTime)
		{
			// Reads the value stored in FarmModel and reports whether one exists.
			progressTime = FarmModel.ProgressCompleteInfoBubbleTime;
			return progressTime != null;
		}
	}
}
