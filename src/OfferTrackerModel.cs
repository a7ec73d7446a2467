/*
 * Keeps a process-wide map from offer group characteristic id to how many the player owns; the
 * tracker service writes to it and reads from it.
 */
namespace PELSALIA.AoK
{
	using System.Collections.Generic;

	public static class OfferTrackerModel
	{
		private static readonly Dictionary<int, long> offerCharacteristicToCount = new Dictionary<int, long>();

		public static void Clear()
		{
			offerCharacteristicToCount.Clear();
		}

		public static long GetOfferOwnedCount(int offerGroupCharacteristicId)
		{
			long count;
			// TryGetValue leaves count at zero when the id was never set, so an unknown id reads
			// as not owned.
			offerCharacteristicToCount.TryGetValue(offerGroupCharacteristicId, out count);

			return count;
		}

		public static void SetOfferOwnedCount(int offerGroupCharacteristicId, long offerCount)
		{
			offerCharacteristicToCount[offerGroupCharacteristicId] = offerCount;
		}
	}
}
