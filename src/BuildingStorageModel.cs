/*
 * Keeps a client-side count of stored buildings, keyed by building id and then by stage id, with
 * the count as the value. Adds and removes go through the same nested dictionary and then raise
 * BuildingAdded or BuildingRemoved with the requested change, not the resulting total. Removal
 * prunes empty stages and empty buildings. ClearStorage zeroes a stage but keeps its key and
 * raises no event. The getters read the same shared map.
 */
using System;
using System.Collections.Generic;

namespace PELSALIA.AoK
{
	public static class BuildingStorageModel
	{
		/// <summary>
		/// Outer key is a building id, inner key a stage id, inner value how many of that building
		/// at that stage are stored; all members share this one static instance.
		/// </summary>
		private static readonly Dictionary<int, Dictionary<int, int>> buildingsInStorage = new Dictionary<int, Dictionary<int, int>>();

		public static event Action<int, int, int> BuildingAdded;
		public static event Action<int, int, int> BuildingRemoved;

		/// <summary>
		/// Returns the live dictionary, not a copy, so a caller's changes alter the model directly
		/// without raising any event.
		/// </summary>
		public static Dictionary<int, Dictionary<int, int>> GetStorage()
		{
			return buildingsInStorage;
		}

		public static void ClearAllStoredBuildings()
		{
			buildingsInStorage.Clear();
		}

		public static void AddBuildingToStorage(int buildingId, int stageId, int amount)
		{
			// Three cases: known building and stage adds to the count; known building with new
			// stage creates the stage; unknown building creates both levels.
			if (buildingsInStorage.TryGetValue(buildingId, out var buildingStorage) == true)
			{
				if (buildingStorage.TryGetValue(stageId, out var storageAmount))
				{
					storageAmount += amount;
					buildingStorage[stageId] = storageAmount;
				}
				else
				{
					buildingsInStorage[buildingId].Add(stageId, amount);
				}
			}
			else
			{
				buildingsInStorage.Add(buildingId, new Dictionary<int, int>
				{
					{ stageId, amount }
				});
			}

			// Raised for every add, including a new building, with the delta passed in rather than
			// the new total.
			BuildingAdded.Dispatch(buildingId, stageId, amount);
		}

		public static void RemoveBuildingFromStorage(int buildingId, int stageId, int amount)
		{
			// Nothing happens and no event is raised when the building id is unknown; a known
			// building with a missing stage still raises BuildingRemoved.
			if (buildingsInStorage.TryGetValue(buildingId, out var buildingStorage) == true)
			{
				if (buildingStorage.TryGetValue(stageId, out var storageAmount))
				{
					storageAmount -= amount;
					// A count at or below zero removes the stage rather than storing it, so
					// removing 5 from 3 leaves no entry, not -2.
					if (storageAmount <= 0)
					{
						buildingStorage.Remove(stageId);
						// Dropping the empty inner map keeps GetHighestStage and the lookups from
						// seeing a building with no stages.
						if (buildingStorage.Count <= 0)
						{
							buildingsInStorage.Remove(buildingId);
						}
					}
					else
					{
						buildingStorage[stageId] = storageAmount;
					}
				}

				BuildingRemoved.Dispatch(buildingId, stageId, amount);
			}
		}

		public static void ClearStorage(int buildingId, int stageId)
		{
			if (buildingsInStorage.TryGetValue(buildingId, out var buildingStorage) == true)
			{
				if (buildingStorage.ContainsKey(stageId))
				{
					// The key stays with a zero count, so TryGetStorageAmount still returns true
					// and GetHighestStage still counts this stage; a later add then sums onto 0.
					buildingStorage[stageId] = 0;
				}
			}
		}

		public static bool TryGetStorageAmount(int buildingId, int stageId, out int amount)
		{
			// Reset first so a missing building or stage reports 0 through the out value as well
			// as returning false.
			amount = 0;
			if (buildingsInStorage.TryGetValue(buildingId, out var buildingStorage) == true &&
				buildingStorage.TryGetValue(stageId, out amount))
			{
				return true;
			}

			return false;
		}

		public static int GetHighestStage(int buildingId)
		{
			// Starts at 1, so an unknown building, or one stored only at stages of 1 or lower,
			// reports 1; stages {2, 5} give 5.
			var highestStage = 1;
			if (buildingsInStorage.TryGetValue(buildingId, out var storage))
			{
				foreach (var stageId in storage.Keys)
				{
					if (stageId > highestStage)
					{
						highestStage = stageId;
					}
				}
			}

			return highestStage;
		}

		/// <summary>
		/// Sums every stage of one building: stages {1: 3, 2: 2} give 5.
		/// </summary>
		public static int GetStorageAmount(int buildingId)
		{
			var amount = 0;
			if (buildingsInStorage.TryGetValue(buildingId, out var storage))
			{
				foreach (var value in storage.Values)
				{
					amount += value;
				}
			}

			return amount;
		}

		/// <summary>
		/// Sums over all buildings and stages; StoreBuilding compares this total against the
		/// storage limit.
		/// </summary>
		public static int GetStorageAmount()
		{
			var amount = 0;
			foreach (var buildingTypeStorage in buildingsInStorage.Values)
			{
				foreach (var valuePair in buildingTypeStorage)
				{
					amount += valuePair.Value;
				}
			}

			return amount;
		}
	}
}
