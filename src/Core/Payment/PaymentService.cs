/*
 * Sells game packages through a payment platform with the game server checking each purchase.
 * GetProductInfos fetches the server's package list, then asks the store for prices and keeps the
 * packages the store sells. BuyPackage starts a store purchase and passes the receipt to Verify.
 * On a good verification answer the purchase is consumed and the server's open transactions are
 * requested and finished, and only then is OnPurchaseSuccess raised.
 * CheckForUnfinishedTransactions re-sends unconsumed store purchases, skipping subscriptions, for
 * verification through the same path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core.Payment
{
    public interface IPaymentService
    {
        /// <summary>
        /// When true, a successful Init also runs CheckForUnfinishedTransactions.
        /// </summary>
        bool CheckForUnfinishedTransactionsOnInit { get; set; }

        event Action<IGamePaymentPackage[]> OnProductInfosReceived;
        event Action<PaymentErrorVO> OnProductInfosFailed;
        /// <summary>
        /// A purchase was verified by the game server; the argument is its product identifier.
        /// </summary>
        event Action<string> OnPurchaseSuccess;
        event Action<PaymentErrorVO> OnPurchaseFailed;

        void Init(Action<bool, string> onInitialized);

        /// <summary>
        /// Asks the game server for its package list, then the store for the prices of those
        /// packages, and raises OnProductInfosReceived with the packages the store sells.
        /// </summary>
        void GetProductInfos();

        /// <summary>
        /// Sends paid purchases that were never verified to the server again, and finishes the
        /// transactions the server still lists as open.
        /// </summary>
        void CheckForUnfinishedTransactions();

        void BuyPackage(IGamePaymentPackage package);
    }

    /// <summary>
    /// Purchase flow: the store takes the payment, the game server verifies the receipt (through
    /// the game's INetworkConnector), then the purchase is consumed, the open transactions the
    /// server then lists are finished, and the purchase is reported as a success.
    /// </summary>
    internal sealed class PaymentService : IPaymentService
    {
        private readonly IPaymentPlatform platform;
        private readonly NetworkSettings settings;
        private readonly INetworkConnector connector;
        private readonly Dictionary<string, GamePaymentPackage> packages = new Dictionary<string, GamePaymentPackage>();

        /// <summary>
        /// One-time purchases sent for verification, oldest first; verification answers carry no
        /// id and come back in request order. Subscriptions are not waited for.
        /// </summary>
        private readonly Queue<GooglePurchase> verifying = new Queue<GooglePurchase>();

        /// <summary>
        /// Products whose receipts the server verified; their success is raised once the open
        /// transactions the server lists after a verification are finished, so the game can
        /// still show the payout of those transactions with the purchase's data.
        /// </summary>
        private readonly List<string> verified = new List<string>();

        private int pendingFinishes;
        private string buyingProductIdentifier;

        public PaymentService(IPaymentPlatform platform, NetworkSettings settings)
        {
            this.platform = platform;
            this.settings = settings;
            // The constructor assigns the connector's callbacks, so the connector reports to
            // whichever payment service was built with it last.
            connector = settings.NetworkConnector;
            connector.OnPaymentPackageListResponse = OnPaymentPackageListResponse;
            connector.OnVerifyPaymentReceiptResponse = OnVerifyPaymentReceiptResponse;
            connector.OnOpenTransactionListResponse = OnOpenTransactionListResponse;
            connector.OnFinishTransactionResponse = OnFinishTransactionResponse;
            // Facebook request id answers are accepted and ignored.
            connector.OnFacebookRequestIdResponse = (code, response) => { };
        }

        public bool CheckForUnfinishedTransactionsOnInit { get; set; } = true;

        public event Action<IGamePaymentPackage[]> OnProductInfosReceived;
        public event Action<PaymentErrorVO> OnProductInfosFailed;
        public event Action<string> OnPurchaseSuccess;
        public event Action<PaymentErrorVO> OnPurchaseFailed;

        public void Init(Action<bool, string> onInitialized)
        {
            platform.Init((success, message) =>
            {
                // The caller hears about initialization before the check starts, and the check
                // runs only on success.
                onInitialized?.Invoke(success, message);
                if (success && CheckForUnfinishedTransactionsOnInit)
                {
                    CheckForUnfinishedTransactions();
                }
            });
        }

        public void GetProductInfos()
        {
            connector.RequestPaymentPackageList(platform.StoreName, settings.PplPackageName);
        }

        private void OnPaymentPackageListResponse(int errorCode, string packageListJson)
        {
            GamePaymentPackage[] packageList;
            try
            {
                if (errorCode != 0 || packageListJson == null)
                {
                    throw new InvalidOperationException("Package list request failed with error " + errorCode);
                }

                // The parser type is created by reflection and needs a public parameterless
                // constructor; any failure here is caught and reported as OnProductInfosFailed.
                var parser = (IPaymentPackageListParser) Activator.CreateInstance(settings.PplParserType);
                packageList = parser.Parse(packageListJson);
            }
            catch (Exception exception)
            {
                // When the request itself succeeded (errorCode 0) but parsing failed, the error
                // carries code 0 and the exception message.
                OnProductInfosFailed?.Invoke(new PaymentErrorVO(errorCode, exception.Message, null));
                return;
            }

            var inAppIds = new List<string>();
            var subscriptionIds = new List<string>();
            foreach (GamePaymentPackage package in packageList)
            {
                List<string> ids = package.IsSubscription ? subscriptionIds : inAppIds;
                ids.Add(package.ProductIdentifier);
                // The original identifier is also queried so ShopDataOriginal can carry its own
                // price; it is added only when it differs.
                if (package.ProductIdentifierOriginal != package.ProductIdentifier)
                {
                    ids.Add(package.ProductIdentifierOriginal);
                }
            }

            platform.QueryProducts(inAppIds, subscriptionIds, (shopData, error) =>
            {
                if (error != null)
                {
                    OnProductInfosFailed?.Invoke(error);
                    return;
                }

                // The known packages are replaced only after a successful store answer, so a
                // failed query keeps the previous list.
                packages.Clear();
                var sold = new List<IGamePaymentPackage>(packageList.Length);
                foreach (GamePaymentPackage package in packageList)
                {
                    // Packages the store returned no data for are left out, so they can be neither
                    // shown nor bought.
                    if (!shopData.TryGetValue(package.ProductIdentifier, out ShopData data))
                    {
                        continue;
                    }

                    package.ShopData = data;
                    package.ShopDataOriginal = shopData.TryGetValue(package.ProductIdentifierOriginal, out ShopData original) ? original : data;
                    package.CustomData = PackageCustomDataManager.Instance.GetCustomData(package.ProductIdentifier);
                    // Keyed by product identifier; BuyPackage looks packages up by that key and
                    // nothing else.
                    packages[package.ProductIdentifier] = package;
                    sold.Add(package);
                }

                OnProductInfosReceived?.Invoke(sold.ToArray());
            });
        }

        public void BuyPackage(IGamePaymentPackage package)
        {
            // Lookup is by identifier, so a package object from an older list still works as long
            // as its id is still sold.
            if (!packages.TryGetValue(package.ProductIdentifier, out GamePaymentPackage known))
            {
                OnPurchaseFailed?.Invoke(new PaymentErrorVO((int) Google.Play.Billing.BillingResponseCode.ItemUnavailable, "Package is not in the product list", package.ProductIdentifier));
                return;
            }

            // Custom data is saved under the product id before the store dialog opens, so Verify
            // can read it back when the receipt goes to the server.
            PackageCustomDataManager.Instance.SetCustomData(package.ProductIdentifier, package.CustomData);
            // Set while the store dialog is open, so CheckForUnfinishedTransactions does not pick
            // up this product's purchase in the meantime.
            buyingProductIdentifier = package.ProductIdentifier;
            platform.Purchase(package.ProductIdentifier, known.IsSubscription, (purchase, error) =>
            {
                buyingProductIdentifier = null;
                if (error != null)
                {
                    OnPurchaseFailed?.Invoke(error);
                    return;
                }

                // Marks the package as bought through this flow; purchases found by
                // CheckForUnfinishedTransactions set it to true instead.
                known.BoughtInStore = false;
                Verify(purchase);
            });
        }

        public void CheckForUnfinishedTransactions()
        {
            platform.QueryPurchases(purchases =>
            {
                foreach (GooglePurchase purchase in purchases)
                {
                    // Skipped are subscriptions, purchases already queued for verification
                    // (matched by token) and the product currently being bought.
                    if (purchase.PurchaseType == GooglePurchase.kSubscriptionPurchaseType || IsVerifying(purchase) || purchase.ProductId == buyingProductIdentifier)
                    {
                        continue;
                    }

                    if (packages.TryGetValue(purchase.ProductId, out GamePaymentPackage package))
                    {
                        package.BoughtInStore = true;
                    }

                    Verify(purchase);
                }
            });

            // The open transaction list is requested right away, not after the store's purchase
            // answer, so the two answers can arrive in either order.
            connector.RequestOpenTransactionList(platform.StoreName);
        }

        private bool IsVerifying(GooglePurchase purchase)
        {
            foreach (GooglePurchase pending in verifying)
            {
                if (pending.PurchaseToken == purchase.PurchaseToken)
                {
                    return true;
                }
            }

            return false;
        }

        private void Verify(GooglePurchase purchase)
        {
            // Subscriptions are verified but not queued, so no verification answer is matched to
            // them.
            if (purchase.PurchaseType != GooglePurchase.kSubscriptionPurchaseType)
            {
                verifying.Enqueue(purchase);
            }

            string customData = PackageCustomDataManager.Instance.GetCustomData(purchase.ProductId);
            // The receipt goes out with the product's saved custom data and the order id.
            connector.RequestVerifyPaymentReceipt(platform.StoreName, purchase.OriginalJson, purchase.ProductId, customData, purchase.OrderId);
        }

        private void OnVerifyPaymentReceiptResponse(int responseCode, string response)
        {
            // An answer arriving with nothing queued is logged and dropped.
            if (verifying.Count == 0)
            {
                Debug.LogWarning("Payment verification answer without a purchase waiting for it: " + responseCode);
                return;
            }

            GooglePurchase purchase = verifying.Dequeue();
            // A refused purchase is not consumed, so the store still lists it and a later
            // CheckForUnfinishedTransactions sends it again.
            if (responseCode != 0)
            {
                OnPurchaseFailed?.Invoke(new PaymentErrorVO(responseCode, response, purchase.ProductId));
                return;
            }

            // The purchase is consumed and remembered, and the open list is requested; its success
            // is raised only when that list has been handled.
            platform.Consume(purchase);
            verified.Add(purchase.ProductId);
            connector.RequestOpenTransactionList(platform.StoreName);
        }

        private void OnOpenTransactionListResponse(List<string> transactions)
        {
            if (transactions != null)
            {
                foreach (OpenTransactionVO transaction in OpenTransactionsParser.Parse(transactions, settings.TransactionIdKey, settings.PackageNameKey))
                {
                    // Counts finish requests still waiting for an answer; with two open
                    // transactions it becomes 2, and success is raised after the second answer.
                    pendingFinishes++;
                    connector.RequestFinishTransaction(platform.StoreName, transaction.TransactionId);
                }
            }

            // When no finish is outstanding, for example an empty or null list, the remembered
            // successes are raised at once.
            if (pendingFinishes == 0)
            {
                RaiseVerifiedSuccesses();
            }
        }

        private void OnFinishTransactionResponse(bool wasSuccessful)
        {
            if (!wasSuccessful)
            {
                Debug.LogWarning("The game server could not finish a payment transaction");
            }

            // A failed finish still counts down, so successes are raised even if the server could
            // not finish a transaction; an unrequested answer at zero changes nothing.
            if (pendingFinishes > 0 && --pendingFinishes == 0)
            {
                RaiseVerifiedSuccesses();
            }
        }

        private void RaiseVerifiedSuccesses()
        {
            // The list is copied and cleared before any handler runs, so a handler starting a new
            // purchase cannot change what is being reported.
            string[] products = verified.ToArray();
            verified.Clear();
            foreach (string productId in products)
            {
                OnPurchaseSuccess?.Invoke(productId);
            }
        }
    }
}
