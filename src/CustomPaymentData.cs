/*
 * Packs offer bonus details into a pipe-separated string and reads them back: package id part,
 * offer type name id, group type id and bonus gold, in that order. Create builds an instance from
 * a payment offer, ToString serialises it, and TryParseFromString restores it.
 * GetPrefKeyForPackage makes a per-package PlayerPrefs key by appending the package name to a
 * fixed prefix.
 */
using System;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Data for game specific bonus data for offers
    /// </summary>
    public class CustomPaymentData
    {
        private const string kPlayerPrefsVppKey = "store_offer_VPP";

        private const char kSeparator = '|';

        private readonly string packageIdPart;
        private readonly int bonusGold;

        private CustomPaymentData(string packageIdPart, string offerTypeNameId, string groupTypeId, int bonusGold)
        {
            this.packageIdPart = packageIdPart;
            OfferTypeNameId = offerTypeNameId;
            GroupTypeId = groupTypeId;
            this.bonusGold = bonusGold;
        }

        public string OfferTypeNameId { get; }

        public string GroupTypeId { get; }

        public static bool TryParseFromString(string paymentDataString, out CustomPaymentData parsedCustomPaymentData)
        {
            parsedCustomPaymentData = null;
            if (string.IsNullOrEmpty(paymentDataString))
            {
                return false;
            }

            var parts = paymentDataString.Split(kSeparator);
            // Fewer than three fields is rejected, and the fourth is optional: "pkg|offerA|7"
            // parses with bonus 0, and "pkg|offerA|7|250" parses with bonus 250.
            if (parts.Length < 3)
            {
                return false;
            }

            var bonus = 0;
            if (parts.Length >= 4)
            {
                // A non-numeric fourth field leaves the bonus at 0, because int.TryParse sets its
                // out value to 0 on failure. Fields after the fourth are ignored.
                int.TryParse(parts[3], out bonus);
            }

            parsedCustomPaymentData = new CustomPaymentData(parts[0], parts[1], parts[2], bonus);
            return true;
        }

        public static CustomPaymentData Create(PaymentOffer paymentOffer, int bonusGoldValue)
        {
            return new CustomPaymentData(paymentOffer.OfferType.shopPackageIdPart, paymentOffer.OfferType.nameId, paymentOffer.GroupType.Id.ToString(), bonusGoldValue);
        }

        public static string GetPrefKeyForPackage(string gamePaymentPackage)
        {
            return $"{kPlayerPrefsVppKey}{gamePaymentPackage}";
        }

        public override string ToString()
        {
            // Always writes four fields, so the result parses back through TryParseFromString as
            // long as no part contains the separator.
            return $"{packageIdPart}{kSeparator}{OfferTypeNameId}{kSeparator}{GroupTypeId}{kSeparator}{bonusGold}";
        }
    }
}
