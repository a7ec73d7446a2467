/*
 * Connects the generic payment flow to server actions, sending each request with the local
 * player's id. Receipt verification splits on the parsed custom data. Subscription purchases are
 * mapped on the server and reported as succeeded at once. Other purchases are queued as a verifier
 * until store products are available.
 */
using Core.Payment;
using PELSALIA.AoK.Generated.Protobuf;
using System;
using System.Collections.Generic;
using Shop = PELSALIA.AoK.Generated.Protobuf.Shop;

namespace PELSALIA.AoK {
    public class FarmPaymentNetworkConnector : INetworkConnector {
        public void RequestPaymentPackageList(string store, string packageName) {
            // Only the player id and store are sent; packageName is not forwarded.
            PaymentPackageListServerAction.Send((ulong)PlayerService.MyPlayerId, store);
        }

        public void RequestFinishTransaction(string store, string transactionId) {
            FinishTransactionServerAction.Send((ulong)PlayerService.MyPlayerId, store, transactionId);
        }

        public void RequestOpenTransactionList(string store) {
            OpenTransactionListServerAction.Send((ulong)PlayerService.MyPlayerId, store);
        }

        public void RequestVerifyPaymentReceipt(string store, string receipt, string productIdentifier, string customData, string paymentId) {
            CustomPaymentData customPaymentData;
            // If customData fails to parse, the purchase takes the verifier path.
            bool hasParsed = CustomPaymentData.TryParseFromString(customData, out customPaymentData);
            if (hasParsed && FarmPaymentService.IsSubscriptionOffer(customPaymentData.GroupTypeId)) {
                // The platform is fixed to Google Play, whatever store value was passed.
                Shop platform = Shop.Googleplay;
                MapPlayerSubscriptionServerAction.Send(PlayerService.MyPlayerId, paymentId, platform);
                FarmPaymentService.OnSubscriptionPurchaseSuccess(productIdentifier, customData);
            } else {
                var paymentVerifier = new FarmPaymentVerifier(store, receipt, productIdentifier, customData);
                FarmPaymentService.EnqueueActionWhenProductsAreAvailable(paymentVerifier);
            }
        }

        public void RequestFacebookRequestID(string productURL, string currencyCode, string locale) {
        }

        public Action<int, string> OnPaymentPackageListResponse { get; set; }
        public Action<bool> OnFinishTransactionResponse { get; set; }
        public Action<List<string>> OnOpenTransactionListResponse { get; set; }
        public Action<int, string> OnVerifyPaymentReceiptResponse { get; set; }
        public Action<int, string> OnFacebookRequestIdResponse { get; set; }
    }
}
