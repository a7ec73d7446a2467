/*
 * Shows payout dialogs for purchases whose transactions are still open. Each open transaction's
 * package name maps to a preference key; the stored custom payment data is read from the remote
 * preference storage first, and from local PlayerPrefs when that read fails or its value cannot be
 * matched. Data whose offer id matches an offer in the balancing data shows a payout dialog and
 * reports the package through the onPaymentVerified callback. Only the first matched payout per
 * handler shows a dialog and clears its stored keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Payment;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class ShowPayoutHandler
    {
        private readonly Action<IGamePaymentPackage> onPaymentVerified;
        private readonly List<string> transactions;

        /// <summary>
        /// Set by the first ShowPayout; later matches still dispatch onPaymentVerified but neither
        /// open a dialog nor clear their keys.
        /// </summary>
        private bool hasShownAnyPayout;

        public ShowPayoutHandler(Action<IGamePaymentPackage> onPaymentVerified, List<string> transactions)
        {
            this.onPaymentVerified = onPaymentVerified;
            this.transactions = transactions;
        }

        public void ShowPayoutForOpenTransactions()
        {
            // An empty list returns before any parsing or storage request.
            if (transactions.Count <= 0)
            {
                return;
            }

            OpenTransactionVO[] parsedTransactions = OpenTransactionsParser.Parse(transactions, "transactionId", "packageName");
            for (int i = 0; i < parsedTransactions.Length; i++)
            {
                OpenTransactionVO openTransactionVo = parsedTransactions[i];
                string key = CustomPaymentData.GetPrefKeyForPackage(openTransactionVo.PackageName);
                // The remote read is asynchronous: success tries that value, failure logs and
                // falls back to PlayerPrefs, so results for several transactions may arrive in any
                // order.
                PlayerPreferencesStorageService.GetValueForKey(key).Then(value => TryParseRemotePreference(openTransactionVo, value), exception => OnPreferenceException(exception, openTransactionVo));
            }
        }

        private void OnPreferenceException(Exception exception, OpenTransactionVO openTransactionVo)
        {
            GGLog.LogWarning($"Could not obtain remote preferences: {exception}", LogMessageType.Device);
            TryGetCustomDataFromPreferences(openTransactionVo);
        }

        /// <summary>
        /// Falls back to the locally stored string when the remote value cannot be parsed or names
        /// no known offer.
        /// </summary>
        private void TryParseRemotePreference(OpenTransactionVO openTransactionVo, string value)
        {
            if (!TryShowPayoutForCustomData(value, openTransactionVo))
            {
                TryGetCustomDataFromPreferences(openTransactionVo);
            }
        }

        private void TryGetCustomDataFromPreferences(OpenTransactionVO openTransactionVo)
        {
            string key = CustomPaymentData.GetPrefKeyForPackage(openTransactionVo.PackageName);
            string data = PlayerPrefs.GetString(key);
            TryShowPayoutForCustomData(data, openTransactionVo);
        }

        /// <summary>
        /// Scans every offer of every purchase offer group for the stored nameId; the first match
        /// shows the payout, dispatches the package and returns true. Unparsable data returns false
        /// without logging; an unknown id logs a warning and returns false.
        /// </summary>
        private bool TryShowPayoutForCustomData(string customDataString, OpenTransactionVO openTransactionVo)
        {
            if (!CustomPaymentData.TryParseFromString(customDataString, out CustomPaymentData data))
            {
                return false;
            }

            purchaseOfferGroupType[] purchaseOffers = BalancingDataModel.GetBalancingData<purchaseOfferGroupType>();
            string offerTypeNameId = data.OfferTypeNameId;
            for (int i = 0; i < purchaseOffers.Length; i++)
            {
                purchaseOfferGroupType purchaseOfferGroup = purchaseOffers[i];
                for (int j = 0; j < purchaseOfferGroup.purchaseOffer.Length; j++)
                {
                    purchaseOfferType offerType = purchaseOfferGroup.purchaseOffer[j];
                    if (offerType.nameId == offerTypeNameId)
                    {
                        ShowPayout(purchaseOfferGroup, offerType, i, openTransactionVo.PackageName);
                        IGamePaymentPackage paymentPackage = FarmPaymentModel.GetPackage(openTransactionVo.PackageName);
                        onPaymentVerified.Dispatch(paymentPackage);
                        return true;
                    }
                }
            }

            GGLog.LogWarning($"No offer type found for stored offer id: {offerTypeNameId}", LogMessageType.Payment);
            return false;
        }

        private void ShowPayout(purchaseOfferGroupType group, purchaseOfferType offerType, int index, string voPackageName)
        {
            if (hasShownAnyPayout)
            {
                return;
            }

            // Offers of the growing gold group open no dialog but still have their stored data
            // removed and count as shown.
            if (group.Id != BalancingDataService.Constants.growingGoldOfferId)
            {
                PaymentOffer paymentOffer = PaymentOffer.Create((uint) group.Id, 0, group, offerType);
                // The group's index in the balancing array is part of the screen id, giving each
                // group its own dialog identifier.
                ScreenIdentifier screenIdentifier = new ScreenIdentifier("PaymentMoreDialog", "Payout" + index);
                IUIProperties iuiProperties = new PaymentMoreDialogProperties(paymentOffer, true);
                OpenDialogVO openDialogVo = new OpenDialogVO(screenIdentifier, iuiProperties, DialogPriority.Foreground);
                UIService.OpenDialog(openDialogVo);
            }

            // Removes the stored data from both the remote storage and PlayerPrefs so this payout
            // is not found again.
            string key = CustomPaymentData.GetPrefKeyForPackage(voPackageName);
            PlayerPreferencesStorageService.RemoveValue(key);
            PlayerPrefs.DeleteKey(key);
            hasShownAnyPayout = true;
        }
    }
}
