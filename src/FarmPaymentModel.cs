/*
 * Keeps the shop's payment state in static fields: store packages keyed by product identifier; the
 * head, current-body, next-body and mandatory offer lists; and a shift level with a timed refresh
 * deadline. SetOffers is the one path that stores offer lists, recomputes the cached body
 * expiration timestamps and raises PaymentOffersUpdated. ReplaceOfferInOfferStream edits the lists
 * in place and then goes through SetOffers. TryGetPaymentOffers and
 * GetEndTimestampFromCurrentOfferBody read the cached timestamps, so they reflect the lists only
 * as of the last SetOffers call. Every timestamp is compared directly with
 * TimeUtil.RealTimeSinceStartup, so it must be on that same clock.
 */
using Core.Payment;
using PELSALIA.AoK.Generated.Protobuf;
using System;
using System.Collections.Generic;
using UnityEngine;
using Shop = PELSALIA.AoK.Generated.Protobuf.Shop;

namespace PELSALIA.AoK {
    public static class FarmPaymentModel {
        /// <summary>
        /// Raised at the end of every SetOffers call, including the one made after a successful
        /// replacement.
        /// </summary>
        public static event Action PaymentOffersUpdated;

        /// <summary>
        /// Rebuilds the lookup from scratch, so packages missing from newPackages disappear; with
        /// duplicate ProductIdentifier values the later array entry wins.
        /// </summary>
        public static void SetPackages(IGamePaymentPackage[] newPackages) {
            gamePaymentPackages.Clear();
            for (int index = 0; index < newPackages.Length; ++index)
                gamePaymentPackages[newPackages[index].ProductIdentifier] = newPackages[index];
        }

        /// <summary>
        /// An unknown identifier gives null rather than an exception.
        /// </summary>
        public static IGamePaymentPackage GetPackage(string packageIdentifier) {
            gamePaymentPackages.TryGetValue(packageIdentifier, out IGamePaymentPackage result);
            return result;
        }

        /// <summary>
        /// Builds the identifier from a prefix, the game id and packagePart; for example, offerType
        /// "subscription", game id 5 and packagePart "x" look up "sub_gps_5_72_x", while any other
        /// or empty offerType uses the "package" prefix.
        /// </summary>
        public static IGamePaymentPackage GetPackageById(string packagePart, string offerType) {
            string identifierPrefix = !string.IsNullOrEmpty(offerType)
                && offerType.Equals(kSubscriptionOfferTypeName)
                    ? kSubscriptionPrefix
                    : kPackagePrefix;
            var gameId = EnvironmentModel.GameId.ToString();
            return GetPackage(string.Format(identifierPrefix + "_gps_{0}_72_{1}", gameId, packagePart));
        }

        public static void SetOffers(IList<PaymentOffer> headOffers, IList<PaymentOffer> currentBodyOffers, IList<PaymentOffer> nextBodyOffers) {
            CurrentBodyOffers = currentBodyOffers;
            NextBodyOffers = nextBodyOffers;
            HeadOffers = headOffers;
            // One sampled time is used for both body lists, so they are judged against the same
            // moment.
            float now = TimeUtil.RealTimeSinceStartup;

            // The helper enumerates each list with foreach, so both body lists must be non-null
            // here.
            currentBodyOffersExpirationEndTimestamp = GetNearestExpirationTimestamp(currentBodyOffers, now);
            nextBodyOffersExpirationEndTimestamp = GetNearestExpirationTimestamp(nextBodyOffers, now);
            // A zero current-body value means no current offer is still live, so the shown end
            // time falls back to the next body's nearest expiration.
            currentShownEndTimestamp = Mathf.Approximately(currentBodyOffersExpirationEndTimestamp, 0)
                ? nextBodyOffersExpirationEndTimestamp
                : currentBodyOffersExpirationEndTimestamp;

            PaymentOffersUpdated.Dispatch();
        }

        /// <summary>
        /// Replaces only the first offer matching both CharacteristicId and
        /// OfferType.shopPackageIdPart, searching head offers, then current body, then next body;
        /// the lists are modified in place.
        /// </summary>
        public static void ReplaceOfferInOfferStream(PaymentOffer offerToReplace, PaymentOffer replacementOffer) {
            bool offerReplaced = false;
            // Order of intended replacement - head offers, body offers, body next offers
            if (HeadOffers != null) {
                for (int offerIndex = 0; offerIndex < HeadOffers.Count; ++offerIndex) {
                    var currentOffer = HeadOffers[offerIndex];
                    if (currentOffer.CharacteristicId == offerToReplace.CharacteristicId &&
                        currentOffer.OfferType.shopPackageIdPart == offerToReplace.OfferType.shopPackageIdPart) {
                        HeadOffers[offerIndex] = replacementOffer;
                        offerReplaced = true;
                        break;
                    }
                }
            }

            if (!offerReplaced && CurrentBodyOffers != null) {
                for (int offerIndex = 0; offerIndex < CurrentBodyOffers.Count; ++offerIndex) {
                    var currentOffer = CurrentBodyOffers[offerIndex];
                    if (currentOffer.CharacteristicId == offerToReplace.CharacteristicId &&
                        currentOffer.OfferType.shopPackageIdPart == offerToReplace.OfferType.shopPackageIdPart) {
                        CurrentBodyOffers[offerIndex] = replacementOffer;
                        offerReplaced = true;
                        break;
                    }
                }
            }

            if (!offerReplaced && NextBodyOffers != null) {
                for (int offerIndex = 0; offerIndex < NextBodyOffers.Count; ++offerIndex) {
                    var currentOffer = NextBodyOffers[offerIndex];
                    if (currentOffer.CharacteristicId == offerToReplace.CharacteristicId &&
                        currentOffer.OfferType.shopPackageIdPart == offerToReplace.OfferType.shopPackageIdPart) {
                        NextBodyOffers[offerIndex] = replacementOffer;
                        offerReplaced = true;
                        break;
                    }
                }
            }

            // Re-running SetOffers on the same lists recomputes the cached expirations and raises
            // the update event; when nothing matched, no event is raised.
            if (offerReplaced) {
                SetOffers(HeadOffers, CurrentBodyOffers, NextBodyOffers);
            }
        }

        /// <summary>
        /// Only the lists are reset: the cached expiration timestamps stay until the next
        /// SetOffers, and no event is raised. TryGetPaymentOffers then falls back to mandatory
        /// offers.
        /// </summary>
        public static void ClearOffers() {
            CurrentBodyOffers = null;
            NextBodyOffers = null;
            HeadOffers = null;
        }

        /// <summary>
        /// Returns the earliest expiration still after now, or 0 when all offers have expired or
        /// the list is empty; for example, now 100 and expirations 50, 300 and 200 give 200.
        /// </summary>
        private static float GetNearestExpirationTimestamp(IEnumerable<PaymentOffer> currentPaymentOffers, float now) {
            float timestamp = 0;
            foreach (PaymentOffer paymentOffer in currentPaymentOffers) {
                if (paymentOffer.ExpirationTimestamp <= now)
                    continue;
                // Zero marks "nothing found yet", so the first live offer is always taken.
                if (timestamp > paymentOffer.ExpirationTimestamp || Mathf.Approximately(timestamp, 0)) {
                    timestamp = paymentOffer.ExpirationTimestamp;
                }
            }

            return timestamp;
        }

        /// <summary>
        /// Unlike the private overload, this scans all four lists including mandatory offers. It
        /// keeps already-expired timestamps, ignores only zero ones, and returns float.MaxValue
        /// when no list holds a non-zero expiration.
        /// </summary>
        public static float GetNearestExpirationTimestamp() {
            var nearestOfferExpirationTimestamp = float.MaxValue;
            FindShortestExpirationTimestampInList(HeadOffers, ref nearestOfferExpirationTimestamp);
            FindShortestExpirationTimestampInList(CurrentBodyOffers, ref nearestOfferExpirationTimestamp);
            FindShortestExpirationTimestampInList(NextBodyOffers, ref nearestOfferExpirationTimestamp);
            FindShortestExpirationTimestampInList(mandatoryOffers, ref nearestOfferExpirationTimestamp);

            return nearestOfferExpirationTimestamp;
        }

        private static void FindShortestExpirationTimestampInList(IList<PaymentOffer> offerList, ref float nearestOfferExpirationTimestamp) {
            if (offerList != null && offerList.Count > 0) {
                for (var offerIndex = 0; offerIndex < offerList.Count; offerIndex++) {
                    var currentOffer = offerList[offerIndex];
                    // Null lists and null entries are passed over here, unlike in the private
                    // overload.
                    if (currentOffer != null) {
                        if (!Mathf.Approximately(currentOffer.ExpirationTimestamp, 0)) {
                            if (currentOffer.ExpirationTimestamp < nearestOfferExpirationTimestamp)
                                nearestOfferExpirationTimestamp = currentOffer.ExpirationTimestamp;
                        }
                    }
                }
            }
        }

        public static void TryGetPaymentOffers(out PaymentOffer headOffer1, out PaymentOffer headOffer2, out IList<PaymentOffer> bodyOffers) {
            float now = TimeUtil.RealTimeSinceStartup;
            headOffer1 = null;
            headOffer2 = null;

            if (HeadOffers != null) {
                int count = HeadOffers.Count;
                // Head offers come in pairs unless an offer has a fixed shop package part, in
                // which case it stands alone, and an expired pair is skipped as a whole. Example:
                // for [A expired pair, B, C live pair, D], i jumps from 0 to 2 and the result is C
                // and D.
                for (int i = 0; i < count;) {
                    PaymentOffer paymentOffer = HeadOffers[i];
                    bool isOfferExpired = paymentOffer.ExpirationTimestamp <= now;
                    bool isGroupPart = !string.IsNullOrEmpty(paymentOffer.GroupType.fixedShopPackagePartId);
                    if (isOfferExpired) {
                        i += isGroupPart ? 1 : 2;
                        continue;
                    }

                    headOffer1 = paymentOffer;

                    if (!isGroupPart && i + 1 < count) {
                        // The partner's own expiration is not checked; it is taken whenever the
                        // leading offer is live.
                        headOffer2 = HeadOffers[i + 1];
                    }

                    break;
                }
            }

            // With no current body, the next body is used, then the mandatory offers, and finally
            // a new empty list, so bodyOffers is never null in this branch.
            if (CurrentBodyOffers == null) {
                if (NextBodyOffers == null) {
                    bodyOffers = mandatoryOffers ?? new List<PaymentOffer>(0);
                    return;
                }

                bodyOffers = NextBodyOffers;
                return;
            }

            // A cached value of 0 (no live current offer) is also <= now, so the next body is
            // chosen in that case too.
            bodyOffers = currentBodyOffersExpirationEndTimestamp <= now ? NextBodyOffers : CurrentBodyOffers;
        }

        /// <summary>
        /// The offset is negative, so this is true only once the earliest non-zero expiration lies
        /// more than 600 seconds in the past; for example, now 1000 and nearest 300 give -700,
        /// which triggers. With no expirations, float.MaxValue keeps it false.
        /// </summary>
        public static bool NeedsDataUpdate() {
            var now = TimeUtil.RealTimeSinceStartup;
            var nearestEndTimestamp = GetNearestExpirationTimestamp();
            return !Mathf.Approximately(nearestEndTimestamp, 0) &&
                   nearestEndTimestamp - now < kTimeOnNextOffersBeforeRequestNewOfferList;
        }

        /// <summary>
        /// Once the current body's earliest expiration has passed, the next body's value is
        /// returned; before that, currentShownEndTimestamp is returned.
        /// </summary>
        public static float GetEndTimestampFromCurrentOfferBody() {
            var now = TimeUtil.RealTimeSinceStartup;
            // offers that are active will have a non-zero expiration stamp, which will be > now
            return currentBodyOffersExpirationEndTimestamp < now
                ? nextBodyOffersExpirationEndTimestamp
                : currentShownEndTimestamp;
        }

        public static void ClearMandatoryOffers() {
            mandatoryOffers = null;
        }

        public static void SetMandatoryPackages(IList<PaymentOffer> packages) {
            mandatoryOffers = packages;
        }

        /// <summary>
        /// One shared empty list is returned to every caller when none are set, so callers need no
        /// null check.
        /// </summary>
        public static IList<PaymentOffer> GetMandatoryPackages() {
            return mandatoryOffers ?? emptyMandatoryOffers;
        }

        /// <summary>
        /// True only for a shift level above 1 whose deadline was set by SetShiftLevel and has been
        /// reached; a zero deadline disables it.
        /// </summary>
        public static bool ShiftLevelNeedsUpdate {
            get {
                var needsUpdate = ShiftLevel > 1
                    && nextShiftLevelUpdate > 0
                    && TimeUtil.RealTimeSinceStartup >= nextShiftLevelUpdate;
                return needsUpdate;
            }
        }
        
        /// <summary>
        /// A non-positive remaining time clears the deadline, so ShiftLevelNeedsUpdate stays false
        /// until a later call sets one.
        /// </summary>
        public static void SetShiftLevel(int newShiftLevel, float newRemainingTime) {
            ShiftLevel = newShiftLevel;
            if (newRemainingTime > 0) {
                nextShiftLevelUpdate = TimeUtil.RealTimeSinceStartup + newRemainingTime;
            } else {
                nextShiftLevelUpdate = 0;
            }
        }

        public static bool HasAnyCharacteristicsLoaded => HeadOffers != null && HeadOffers.Count > 0;

        /// <summary>
        /// Starts at -1, below the level ShiftLevelNeedsUpdate requires, so no update is reported
        /// before SetShiftLevel.
        /// </summary>
        public static int ShiftLevel { get; private set; } = -1;
        public const int kDoNotExpire = 0;
        private const float kTimeOnNextOffersBeforeRequestNewOfferList = -600f;
        private const string kSubscriptionOfferTypeName = "subscription";
        private const string kPackagePrefix = "package";
        private const string kSubscriptionPrefix = "sub";

        public const string kAmazonStoreName = "amazonstore";
        public const string kGooglePlayStoreName = "googleplaystore";
        public const string kAppStoreName = "appstore";

        public static int GamePackageCount => gamePaymentPackages.Count;

        private static IList<PaymentOffer> HeadOffers;
        /// <summary>
        /// Earliest live expiration in the current body as of the last SetOffers, or 0 when none is
        /// live.
        /// </summary>
        private static float currentBodyOffersExpirationEndTimestamp;
        private static IList<PaymentOffer> CurrentBodyOffers;
        private static float nextBodyOffersExpirationEndTimestamp;
        private static IList<PaymentOffer> NextBodyOffers;
        private static IList<PaymentOffer> mandatoryOffers;
        /// <summary>
        /// Current body's expiration, or the next body's when the current one was 0.
        /// </summary>
        private static float currentShownEndTimestamp;

        private static readonly Dictionary<string, IGamePaymentPackage> gamePaymentPackages = new Dictionary<string, IGamePaymentPackage>();
        private static readonly IList<PaymentOffer> emptyMandatoryOffers = new List<PaymentOffer>(0);
        private static float nextShiftLevelUpdate;
    }
}
