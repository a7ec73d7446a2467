// Stand-in for Google Play billing (the Play Billing Library as the framework's Google Play
// platform calls it). It lists every requested product at one fixed price and answers every
// purchase as cancelled by the user. Only a test's own call to ApproveNextPurchase makes the next
// purchase go through; nothing in the game calls it. Answers arrive on the caller's
// SynchronizationContext (the player loop), as the store's would, after the call returns.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Google.Play.Billing
{
    public enum BillingResponseCode
    {
        OK = 0,
        UserCanceled = 1,
        ServiceUnavailable = 2,
        BillingUnavailable = 3,
        ItemUnavailable = 4,
        DeveloperError = 5,
        Error = 6,
        ItemAlreadyOwned = 7,
        ItemNotOwned = 8
    }

    public static class ProductType
    {
        public const string InApp = "inapp";
        public const string Subs = "subs";
    }

    public sealed class ProductDetails
    {
        public string ProductId { get; internal set; }
        public string ProductType { get; internal set; }
        public string FormattedPrice { get; internal set; }
        public string PriceCurrencyCode { get; internal set; }
    }

    public sealed class Purchase
    {
        public string OrderId { get; internal set; }
        public string ProductId { get; internal set; }
        public string ProductType { get; internal set; }
        public string PurchaseToken { get; internal set; }
        /// <summary>The purchase as JSON, the part of the receipt a server verifies.</summary>
        public string OriginalJson { get; internal set; }
        public string Signature { get; internal set; }
    }

    public static class BillingClient
    {
        private const string kFormattedPrice = "$0.99";
        private const string kCurrency = "USD";

        private static readonly List<Purchase> ownedPurchases = new List<Purchase>();
        private static bool approveNextPurchase;
        private static int orderCount;

        /// <summary>
        /// Test hook: the next LaunchBillingFlow ends paid instead of cancelled.
        /// </summary>
        public static void ApproveNextPurchase()
        {
            approveNextPurchase = true;
        }

        public static void StartConnection(Action<BillingResponseCode> onBillingSetupFinished)
        {
            Answer(() => onBillingSetupFinished(BillingResponseCode.OK));
        }

        public static void QueryProductDetails(IList<string> productIds, string productType, Action<BillingResponseCode, List<ProductDetails>> listener)
        {
            var details = new List<ProductDetails>(productIds.Count);
            foreach (string productId in productIds)
            {
                details.Add(new ProductDetails { ProductId = productId, ProductType = productType, FormattedPrice = kFormattedPrice, PriceCurrencyCode = kCurrency });
            }

            Answer(() => listener(BillingResponseCode.OK, details));
        }

        public static void LaunchBillingFlow(string productId, string productType, Action<BillingResponseCode, List<Purchase>> onPurchasesUpdated)
        {
            if (!approveNextPurchase)
            {
                Answer(() => onPurchasesUpdated(BillingResponseCode.UserCanceled, new List<Purchase>()));
                return;
            }

            approveNextPurchase = false;
            orderCount++;
            string orderId = "GPA.0000-0000-0000-" + orderCount.ToString("00000");
            string token = Guid.NewGuid().ToString("N");
            var purchase = new Purchase
            {
                OrderId = orderId,
                ProductId = productId,
                ProductType = productType,
                PurchaseToken = token,
                OriginalJson = "{\"orderId\":\"" + orderId + "\",\"productId\":\"" + productId + "\",\"purchaseTime\":" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + ",\"purchaseState\":0,\"purchaseToken\":\"" + token + "\"}",
                Signature = string.Empty
            };
            lock (ownedPurchases)
            {
                ownedPurchases.Add(purchase);
            }

            Answer(() => onPurchasesUpdated(BillingResponseCode.OK, new List<Purchase> { purchase }));
        }

        /// <summary>
        /// Purchases that were paid and not consumed yet.
        /// </summary>
        public static void QueryPurchases(string productType, Action<BillingResponseCode, List<Purchase>> listener)
        {
            List<Purchase> purchases;
            lock (ownedPurchases)
            {
                purchases = ownedPurchases.FindAll(p => p.ProductType == productType);
            }

            Answer(() => listener(BillingResponseCode.OK, purchases));
        }

        public static void Consume(string purchaseToken, Action<BillingResponseCode> listener)
        {
            int removed;
            lock (ownedPurchases)
            {
                removed = ownedPurchases.RemoveAll(p => p.PurchaseToken == purchaseToken);
            }

            Answer(() => listener(removed > 0 ? BillingResponseCode.OK : BillingResponseCode.ItemNotOwned));
        }

        private static void Answer(Action answer)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            if (context != null)
            {
                context.Post(_ => answer(), null);
            }
            else
            {
                answer();
            }
        }
    }
}
