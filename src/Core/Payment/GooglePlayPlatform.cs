/*
 * Google Play Billing behind the IPaymentPlatform interface. Product and purchase lookups each
 * query in-app items first and then subscriptions, and report only after both answers are in.
 * Billing results are turned into ShopData entries or GooglePurchase objects before the caller's
 * callback gets them. Purchase failures are mapped to PaymentErrorVO codes, with a user cancel
 * getting its own code.
 */
using System;
using System.Collections.Generic;
using Google.Play.Billing;

namespace Core.Payment
{
    /// <summary>
    /// A store the payment service sells through.
    /// </summary>
    public interface IPaymentPlatform
    {
        /// <summary>
        /// Store name the game server knows the store by.
        /// </summary>
        string StoreName { get; }

        void Init(Action<bool, string> onInitialized);

        /// <summary>
        /// Answers with the store's data for each product it sells (products it does not sell are
        /// left out), or null on failure.
        /// </summary>
        void QueryProducts(IList<string> inAppIds, IList<string> subscriptionIds, Action<Dictionary<string, ShopData>, PaymentErrorVO> onResult);

        /// <summary>
        /// Answers with the new purchase, or with an error (kUserCanceled when the user closed
        /// the purchase dialog).
        /// </summary>
        void Purchase(string productIdentifier, bool isSubscription, Action<GooglePurchase, PaymentErrorVO> onResult);

        /// <summary>
        /// Paid purchases that were not consumed yet.
        /// </summary>
        void QueryPurchases(Action<GooglePurchase[]> onResult);

        /// <summary>
        /// Marks a verified one-time purchase as used, so it can be bought again.
        /// </summary>
        void Consume(GooglePurchase purchase);
    }

    public sealed class GooglePurchase
    {
        /// <summary>
        /// These match the billing library's product type strings, so callers can compare
        /// PurchaseType against them without referring to that library.
        /// </summary>
        public const string kInAppPurchaseType = ProductType.InApp;
        public const string kSubscriptionPurchaseType = ProductType.Subs;

        /// <summary>
        /// Only this assembly builds purchases, always from a billing Purchase; all properties are
        /// set here and read-only afterwards.
        /// </summary>
        internal GooglePurchase(Purchase purchase)
        {
            OrderId = purchase.OrderId;
            ProductId = purchase.ProductId;
            PurchaseType = purchase.ProductType;
            PurchaseToken = purchase.PurchaseToken;
            OriginalJson = purchase.OriginalJson;
            Signature = purchase.Signature;
        }

        public string OrderId { get; }
        public string ProductId { get; }
        public string PurchaseType { get; }
        public string PurchaseToken { get; }
        public string OriginalJson { get; }
        public string Signature { get; }
    }

    /// <summary>
    /// Google Play billing. Every purchase query also reports the full list to the purchase list
    /// callback.
    /// </summary>
    public sealed class GooglePlayPlatform : IPaymentPlatform
    {
        /// <summary>
        /// Only one callback is held, and each SetPurchaseListChangeCallback replaces the previous
        /// one.
        /// </summary>
        private Action<GooglePurchase[]> purchaseListChangeCallback;

        public string StoreName => "googleplaystore";

        public void SetPurchaseListChangeCallback(Action<GooglePurchase[]> callback)
        {
            purchaseListChangeCallback = callback;
        }

        public void Init(Action<bool, string> onInitialized)
        {
            // Success means only a BillingResponseCode.OK answer; the message passed on is the
            // response code's name.
            BillingClient.StartConnection(code => onInitialized(code == BillingResponseCode.OK, code.ToString()));
        }

        public void QueryProducts(IList<string> inAppIds, IList<string> subscriptionIds, Action<Dictionary<string, ShopData>, PaymentErrorVO> onResult)
        {
            // The dictionary is filled only after both queries succeed, so a failure never hands
            // out partial data.
            var shopData = new Dictionary<string, ShopData>();
            BillingClient.QueryProductDetails(inAppIds, ProductType.InApp, (inAppCode, inAppDetails) =>
            {
                if (inAppCode != BillingResponseCode.OK)
                {
                    onResult(null, new PaymentErrorVO((int) inAppCode, "Product query failed: " + inAppCode, null));
                    return;
                }

                // The subscription query starts only after the in-app query succeeded, so at most
                // one failure is reported and onResult runs once.
                BillingClient.QueryProductDetails(subscriptionIds, ProductType.Subs, (subsCode, subsDetails) =>
                {
                    if (subsCode != BillingResponseCode.OK)
                    {
                        onResult(null, new PaymentErrorVO((int) subsCode, "Subscription query failed: " + subsCode, null));
                        return;
                    }

                    foreach (ProductDetails details in inAppDetails)
                    {
                        // Entries are keyed by ProductId; a subscription with the same id as an
                        // in-app product replaces that entry in the loop below.
                        shopData[details.ProductId] = new ShopData(details.FormattedPrice, details.PriceCurrencyCode);
                    }

                    foreach (ProductDetails details in subsDetails)
                    {
                        shopData[details.ProductId] = new ShopData(details.FormattedPrice, details.PriceCurrencyCode);
                    }

                    onResult(shopData, null);
                });
            });
        }

        public void Purchase(string productIdentifier, bool isSubscription, Action<GooglePurchase, PaymentErrorVO> onResult)
        {
            string productType = isSubscription ? ProductType.Subs : ProductType.InApp;
            BillingClient.LaunchBillingFlow(productIdentifier, productType, (code, purchases) =>
            {
                // Only the first purchase of an OK answer is used. An OK answer with an empty list
                // falls through and is reported as an error carrying the OK code.
                if (code == BillingResponseCode.OK && purchases.Count > 0)
                {
                    onResult(new GooglePurchase(purchases[0]), null);
                    return;
                }

                // A user cancel becomes kUserCanceled so callers can tell it apart; every other
                // code is passed on as the raw billing value.
                int errorCode = code == BillingResponseCode.UserCanceled ? PaymentErrorVO.kUserCanceled : (int) code;
                onResult(null, new PaymentErrorVO(errorCode, "Purchase not completed: " + code, productIdentifier));
            });
        }

        public void QueryPurchases(Action<GooglePurchase[]> onResult)
        {
            var result = new List<GooglePurchase>();
            BillingClient.QueryPurchases(ProductType.InApp, (inAppCode, inAppPurchases) =>
            {
                BillingClient.QueryPurchases(ProductType.Subs, (subsCode, subsPurchases) =>
                {
                    // In-app purchases come first, then subscriptions, in one array that goes to
                    // both the list-change callback and onResult.
                    inAppPurchases.ForEach(p => result.Add(new GooglePurchase(p)));
                    subsPurchases.ForEach(p => result.Add(new GooglePurchase(p)));
                    GooglePurchase[] purchases = result.ToArray();
                    purchaseListChangeCallback?.Invoke(purchases);
                    onResult(purchases);
                });
            });
        }

        public void Consume(GooglePurchase purchase)
        {
            // The result code is discarded, so the caller never learns whether consumption worked.
            BillingClient.Consume(purchase.PurchaseToken, code => { });
        }
    }
}
