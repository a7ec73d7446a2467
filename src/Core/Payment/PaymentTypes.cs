using System;
using System.Collections.Generic;
using System.Text.Json;
using Core.Commons.Modularity;
using UnityEngine;

namespace Core.Payment
{
    /// <summary>
    /// What the store says about a product: its price as the store formats it, and the currency
    /// code.
    /// </summary>
    public sealed class ShopData
    {
        public ShopData(string priceAsString, string currency)
        {
            PriceAsString = priceAsString;
            Currency = currency;
        }

        public string PriceAsString { get; }

        public string Currency { get; }
    }

    public interface IPaymentPackage
    {
        string ProductIdentifier { get; }

        ShopData ShopData { get; }
    }

    /// <summary>
    /// A package of the server's package list that the store sells. The original is the
    /// full-price product a sale package is compared with; without one it is the package itself.
    /// </summary>
    public interface IGamePaymentPackage : IPaymentPackage
    {
        string ProductIdentifierOriginal { get; }

        ShopData ShopDataOriginal { get; }

        /// <summary>
        /// Game data sent along with the receipt when this package is bought.
        /// </summary>
        string CustomData { get; set; }

        /// <summary>
        /// True when the last purchase of this package was started in the store, not by the game.
        /// </summary>
        bool IsStorePackage();
    }

    public sealed class GamePaymentPackage : IGamePaymentPackage
    {
        public GamePaymentPackage(string productIdentifier, string productIdentifierOriginal, bool isSubscription)
        {
            ProductIdentifier = productIdentifier;
            ProductIdentifierOriginal = string.IsNullOrEmpty(productIdentifierOriginal) ? productIdentifier : productIdentifierOriginal;
            IsSubscription = isSubscription;
        }

        public string ProductIdentifier { get; }
        public string ProductIdentifierOriginal { get; }
        public bool IsSubscription { get; }
        public ShopData ShopData { get; internal set; }
        public ShopData ShopDataOriginal { get; internal set; }
        public string CustomData { get; set; }
        internal bool BoughtInStore { get; set; }

        public bool IsStorePackage()
        {
            return BoughtInStore;
        }

        public override string ToString()
        {
            return ProductIdentifier;
        }
    }

    public sealed class PaymentErrorVO
    {
        /// <summary>
        /// The user closed the store's purchase dialog.
        /// </summary>
        public const int kUserCanceled = -1005;

        public PaymentErrorVO(int errorCode, string description, string packageId)
        {
            ErrorCode = errorCode;
            Description = description ?? string.Empty;
            PackageId = packageId;
        }

        public int ErrorCode { get; }
        public string Description { get; }
        public string PackageId { get; }
    }

    /// <summary>
    /// The game's link to its server for payments: each Request method sends a request, and the
    /// game passes the server's answer to the matching On...Response callback, which the payment
    /// service sets.
    /// </summary>
    public interface INetworkConnector
    {
        void RequestPaymentPackageList(string store, string packageName);
        void RequestFinishTransaction(string store, string transactionId);
        void RequestOpenTransactionList(string store);
        void RequestVerifyPaymentReceipt(string store, string receipt, string productIdentifier, string customData, string paymentId);
        void RequestFacebookRequestID(string productURL, string currencyCode, string locale);

        Action<int, string> OnPaymentPackageListResponse { get; set; }
        Action<bool> OnFinishTransactionResponse { get; set; }
        Action<List<string>> OnOpenTransactionListResponse { get; set; }
        Action<int, string> OnVerifyPaymentReceiptResponse { get; set; }
        Action<int, string> OnFacebookRequestIdResponse { get; set; }
    }

    public sealed class NetworkSettings
    {
        public string PplPackageName { get; private set; }
        public Type PplParserType { get; private set; } = typeof(DefaultPaymentPackageListParser);
        public string TransactionIdKey { get; private set; } = "transactionId";
        public string PackageNameKey { get; private set; } = "packageName";
        public INetworkConnector NetworkConnector { get; private set; }

        public void SetPplPackageName(string packageName)
        {
            PplPackageName = packageName;
        }

        /// <summary>
        /// An IPaymentPackageListParser with a parameterless constructor.
        /// </summary>
        public void SetPplParserType(Type parserType)
        {
            PplParserType = parserType;
        }

        public void SetKeysForOpenTransactions(string transactionIdKey, string packageNameKey)
        {
            TransactionIdKey = transactionIdKey;
            PackageNameKey = packageNameKey;
        }

        public void SetNetworkConnector(INetworkConnector networkConnector)
        {
            NetworkConnector = networkConnector;
        }
    }

    public interface IPaymentPackageListParser
    {
        GamePaymentPackage[] Parse(string packageListJson);
    }

    /// <summary>
    /// Reads the server's package list: a JSON array of objects with "id" (store product id),
    /// optional "type" ("inapp", the default, or "subs") and optional "original" (product id of
    /// the full-price package).
    /// </summary>
    public sealed class DefaultPaymentPackageListParser : IPaymentPackageListParser
    {
        public GamePaymentPackage[] Parse(string packageListJson)
        {
            if (string.IsNullOrWhiteSpace(packageListJson))
            {
                return Array.Empty<GamePaymentPackage>();
            }

            var packages = new List<GamePaymentPackage>();
            using (JsonDocument document = JsonDocument.Parse(packageListJson))
            {
                foreach (JsonElement entry in document.RootElement.EnumerateArray())
                {
                    string type = GetString(entry, "type");
                    packages.Add(new GamePaymentPackage(GetString(entry, "id"), GetString(entry, "original"), type == GooglePurchase.kSubscriptionPurchaseType));
                }
            }

            return packages.ToArray();
        }

        private static string GetString(JsonElement entry, string name)
        {
            return entry.TryGetProperty(name, out JsonElement value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;
        }
    }

    public sealed class OpenTransactionVO
    {
        public OpenTransactionVO(string transactionId, string packageName)
        {
            TransactionId = transactionId;
            PackageName = packageName;
        }

        public string TransactionId { get; }

        /// <summary>
        /// Product id of the package the transaction bought.
        /// </summary>
        public string PackageName { get; }
    }

    /// <summary>
    /// Each open transaction of the server's list is a JSON object; the two keys name its
    /// transaction id and package name fields. Entries that are not such objects are skipped.
    /// </summary>
    public static class OpenTransactionsParser
    {
        public static OpenTransactionVO[] Parse(List<string> transactions, string transactionIdKey, string packageNameKey)
        {
            var result = new List<OpenTransactionVO>(transactions.Count);
            foreach (string transaction in transactions)
            {
                try
                {
                    using (JsonDocument document = JsonDocument.Parse(transaction))
                    {
                        JsonElement root = document.RootElement;
                        if (root.TryGetProperty(transactionIdKey, out JsonElement id) && root.TryGetProperty(packageNameKey, out JsonElement package))
                        {
                            result.Add(new OpenTransactionVO(id.ToString(), package.ToString()));
                        }
                    }
                }
                catch (Exception exception) when (exception is JsonException || exception is ArgumentNullException || exception is InvalidOperationException)
                {
                    Debug.LogWarning("Skipping open transaction that is not a JSON object: " + transaction);
                }
            }

            return result.ToArray();
        }
    }

    /// <summary>
    /// Keeps each package's custom data across restarts (in PlayerPrefs) until its purchase is
    /// done, so a purchase verified after a restart still carries it.
    /// </summary>
    public sealed class PackageCustomDataManager
    {
        private const string kPrefKeyPrefix = "CorePayment.CustomData.";

        public static PackageCustomDataManager Instance { get; } = new PackageCustomDataManager();

        public void SetCustomData(string productIdentifier, string customData)
        {
            PlayerPrefs.SetString(kPrefKeyPrefix + productIdentifier, customData ?? string.Empty);
            PlayerPrefs.Save();
        }

        public string GetCustomData(string productIdentifier)
        {
            return PlayerPrefs.GetString(kPrefKeyPrefix + productIdentifier, string.Empty);
        }

        public void RemoveCustomData(string productIdentifier)
        {
            PlayerPrefs.DeleteKey(kPrefKeyPrefix + productIdentifier);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Installs the payment service on the store platform of this build (Google Play).
    /// SetNetworkSettings must be called before the module is initialized.
    /// </summary>
    public sealed class CorePaymentModule : IModule
    {
        public IPaymentPlatform Platform { get; } = new GooglePlayPlatform();

        private NetworkSettings networkSettings;

        public void SetNetworkSettings(NetworkSettings settings)
        {
            networkSettings = settings;
        }

        public void Initialize(IModuleManager moduleManager)
        {
            if (networkSettings == null || networkSettings.NetworkConnector == null)
            {
                throw new InvalidOperationException("CorePaymentModule needs network settings with a connector before it is initialized");
            }

            moduleManager.RegisterService<IPaymentService>(new PaymentService(Platform, networkSettings));
        }
    }
}
