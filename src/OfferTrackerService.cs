/*
 * Tracks how many times the player has bought each purchase offer group that has a purchase cap,
 * and answers whether another purchase is allowed. Initialize clears the counts, subscribes to
 * verified payments and asks the server about past payments for every tracked id; each verified
 * payment sends that request again. SetAllOffersTracked replaces all counts at once and
 * IncreaseOfferTrackedByCount adds to one. Counts live in OfferTrackerModel, and both writers
 * dispatch OnOfferOwnedChanged afterwards.
 */
namespace PELSALIA.AoK
{
	using System;
	using System.Collections.Generic;
	using Generated.Balancing;
	using Generated.Protobuf;
	using Core.Payment;

	public static class OfferTrackerService
	{
		public static event Action OnOfferOwnedChanged;

		[Flags]
		public enum OfferPurchaseAvailability
		{
			LimitReached = 0x00000004,
			OwnsOffer = 0x00000002,
			IsKnown = 0x00000001,
			/// <summary>
			/// Unknown has all four low bits set, IsKnown included, so it can be told apart only by
			/// comparing the whole value against Unknown.
			/// </summary>
			Unknown = 0x0000000F,
		}

		private static HashSet<int> offerCharacteristicIdToTrack;
		/// <summary>
		/// Built from balancing data on first access and cached; it is never rebuilt afterwards,
		/// because Clear resets only the counts.
		/// </summary>
		private static HashSet<int> OfferCharacteristicIdToTrack
		{
			get
			{
				if (offerCharacteristicIdToTrack == null)
				{
					var offerGroupsToTrack = GetOfferGroupsToTrack();
					var idToTrack = new HashSet<int>();
					foreach (var offerGroup in offerGroupsToTrack)
					{
						idToTrack.Add(offerGroup.Id);
					}
					offerCharacteristicIdToTrack = idToTrack;
				}
				return offerCharacteristicIdToTrack;
			}
		}

		public static void IncreaseOfferTrackedByCount(int offerCharacteristicId, long count)
		{
			var current = OfferTrackerModel.GetOfferOwnedCount(offerCharacteristicId);
			// An id seen for the first time starts from zero, so adding 2 to an absent id stores
			// 2.
			OfferTrackerModel.SetOfferOwnedCount(offerCharacteristicId, current + count);
			ActionExtensions.Dispatch(OnOfferOwnedChanged);
		}

		private static void Clear()
		{
			OfferTrackerModel.Clear();
		}

		public static void SetAllOffersTracked(IEnumerable<ItemParam> messageOffers)
		{
			// Clearing first makes the message the complete state: ids missing from it read as a
			// count of zero afterwards.
			OfferTrackerModel.Clear();
			foreach (var offer in messageOffers)
			{
				OfferTrackerModel.SetOfferOwnedCount(offer.TypeId, offer.Amount);
			}
			ActionExtensions.Dispatch(OnOfferOwnedChanged);
		}

		public static OfferPurchaseAvailability GetOfferPurchaseAvailability(int offerCharacteristicId)
		{
			if (OfferCharacteristicIdToTrack.Contains(offerCharacteristicId))
			{
				var balancingData = BalancingDataService.GetBalancingData<purchaseOfferGroupType>(offerCharacteristicId);
				if (balancingData != null)
				{
					var count = OfferTrackerModel.GetOfferOwnedCount(offerCharacteristicId);
					var result = OfferPurchaseAvailability.IsKnown;
					if (count > 0)
					{
						result |= OfferPurchaseAvailability.OwnsOffer;
					}
					// With maxPurchases 3, counts 1 and 2 give IsKnown and OwnsOffer, and a count
					// of 3 or more also adds LimitReached.
					if (count >= balancingData.maxPurchases)
					{
						result |= OfferPurchaseAvailability.LimitReached;
					}
					return result;
				}
			}
			// Reached for ids outside the tracked set and for tracked ids whose balancing data
			// lookup returns null.
			return OfferPurchaseAvailability.Unknown;
		}

		public static void Initialize()
		{
			Clear();
			// Removing before adding keeps repeated Initialize calls from subscribing the handler
			// twice.
			FarmPaymentService.PaymentVerified -= OnPaymentVerified;
			FarmPaymentService.PaymentVerified += OnPaymentVerified;
			RequestAllRelevantPaymentsMade();
		}

		public static void RequestAllRelevantPaymentsMade()
		{
			// The set is copied into an array for the request; an empty set sends an empty array.
			var tempArray = new int[OfferCharacteristicIdToTrack.Count];
			OfferCharacteristicIdToTrack.CopyTo(tempArray);
			PaymentEntryInfoServerAction.Send(tempArray, null, null);
		}

		private static void OnPaymentVerified(IGamePaymentPackage paymentPackage)
		{
			RequestAllRelevantPaymentsMade();
		}

		private static IEnumerable<purchaseOfferGroupType> GetOfferGroupsToTrack()
		{
			purchaseOfferGroupType[] allOfferGroupTypes = BalancingDataService.GetBalancingData<purchaseOfferGroupType>();
			var result = new List<purchaseOfferGroupType>();
			foreach (var offerGroupType in allOfferGroupTypes)
			{
				// Groups with a cap of zero or below are left out, so they always get Unknown.
				if (offerGroupType.maxPurchases > 0)
				{
					result.Add(offerGroupType);
				}
			}
			return result;
		}
	}
}
