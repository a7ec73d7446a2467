using System;
using System.Collections.Generic;
using System.Text;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using Core.Commons.Modularity;
using Core.Localization;
using Core.Payment;
using Google.Protobuf.Collections;
using UnityEngine;

namespace PELSALIA.AoK
{
  public static class FarmPaymentService
  {
    public static int TestForcedOfferIndex = 0;

    private static readonly DefaultTimer retryInitializationTimer =
      new DefaultTimer("ShopRetryTimer", 0f, RetryServiceInitialization);
    private const int kShopRetryDelay = 60; //in seconds

    private enum InitializationStatus
    {
      NeverInitialized = 0,
      AttemptedInitializationButFailed = 1,
      SuccessfullyInitialized = 2
    }

    private static InitializationStatus initializationStatus = InitializationStatus.NeverInitialized;

    public static bool IsShopAvailable
    {
      get { return initializationStatus == InitializationStatus.SuccessfullyInitialized; }
    }

    private static CorePaymentModule paymentModule;
    private static IPaymentService paymentService;

    private static Promise initializePromise;
    private static Promise buyPromise;
    private static Promise productInfoPromise;

    private static FarmPaymentNetworkConnector networkConnector;
    
    private static readonly Queue<IWhenProductsAvailableAction> enqueuedActionsForProducts =
      new Queue<IWhenProductsAvailableAction>();

    private static readonly DefaultTimer checkForDataUpdateTimer = new DefaultTimer("Check for Update Timer");

    private static bool isAlreadyCheckingForOfferCharacteristics;

    private static float nextOfferShow;

    private static bool isAlreadyRequestingShiftLevelInfo;
    
    private const int kHeadOfferPricePointPackSize = 2;
    private const int kMaxReplacementDepth = 5;

    private static Action postPackageReceivedAction;
    internal const string kTransactionIdId = "transactionId";
    internal const string kPackageNameId = "packageName";
    private const string kPromoteOfferAtLevelKeySuffix = "_PromoteOfferAtLevelKey";
    private static List<string> subscriptionIds;

    #region EditorStuff

    private static PaymentOffer
      EditorPaymentOffer;

    #endregion

    #region PaymentServiceEvents

    public static event Action<IGamePaymentPackage> PaymentSuccessful;
    public static event Action<IGamePaymentPackage> PaymentVerified;
    public static event Action PaymentFailed;
    public static event Action PaymentCanceled;
    public static event Action PurchaseOffersUpdated;

    private static void OnPaymentOfferUpdated()
    {
      PurchaseOffersUpdated.Dispatch();

      if (FarmPaymentModel.HasAnyCharacteristicsLoaded && enqueuedActionsForProducts.Count > 0)
      {
        do
        {
          IWhenProductsAvailableAction enqueued = enqueuedActionsForProducts.Dequeue();
          enqueued.RunWhenProductsAvailable();
        } while (enqueuedActionsForProducts.Count > 0);
      }
    }

    #endregion

    public static IPromise Initialize()
    {
      initializePromise = new Promise();

      if (initializationStatus != InitializationStatus.NeverInitialized)
      {
        initializePromise.Resolve();
        RequestPackages();
        return initializePromise;
      }

      IModuleManager moduleManager = Core.Modularity.GetModuleManager();
      paymentModule = moduleManager.Install<CorePaymentModule>();
      
      subscriptionIds = new List<string>(BalancingDataService.Constants.subscriptionIds.Split(','));

      ApplySettings();

      moduleManager.InitializeModule<CorePaymentModule>();

      paymentService = Core.Modularity.GetService<IPaymentService>();
      paymentService.CheckForUnfinishedTransactionsOnInit = false;

      paymentService.OnProductInfosReceived -= PaymentService_OnProductInfosReceived;
      paymentService.OnProductInfosFailed -= PaymentService_OnProductInfosFailed;
      paymentService.OnPurchaseSuccess -= PaymentService_OnPurchaseSuccess;
      paymentService.OnPurchaseFailed -= PaymentService_OnPurchaseFailed;

      paymentService.OnProductInfosReceived += PaymentService_OnProductInfosReceived;
      paymentService.OnProductInfosFailed += PaymentService_OnProductInfosFailed;
      paymentService.OnPurchaseSuccess += PaymentService_OnPurchaseSuccess;
      paymentService.OnPurchaseFailed += PaymentService_OnPurchaseFailed;

      paymentService.Init(OnPaymentInitialized);

      FarmPaymentModel.PaymentOffersUpdated -= OnPaymentOfferUpdated;
      FarmPaymentModel.PaymentOffersUpdated += OnPaymentOfferUpdated;

      PurchaseOffersUpdated -= SetUpdateOfferRefreshTimer;
      PurchaseOffersUpdated += SetUpdateOfferRefreshTimer;
      
      ((GooglePlayPlatform) paymentModule.Platform).SetPurchaseListChangeCallback(OnPurchaseListChanged);    

      return initializePromise;
    }

    private static void OnPurchaseListChanged(GooglePurchase[] purchasesList)
    {
      Shop shopPlatform = Shop.Googleplay;
      foreach (GooglePurchase purchase in purchasesList)
      {
        if (purchase.PurchaseType.Equals(GooglePurchase.kSubscriptionPurchaseType))
          MapPlayerSubscriptionServerAction.Send(PlayerService.MyPlayerId, purchase.OrderId, shopPlatform);
      }
    }

    private static void ApplySettings()
    {
      NetworkSettings networkSettings = new NetworkSettings();

      networkSettings.SetPplPackageName(Application.identifier);
      networkSettings.SetPplParserType(typeof(DefaultPaymentPackageListParser));
      networkSettings.SetKeysForOpenTransactions(kTransactionIdId, kPackageNameId);

      networkConnector = new FarmPaymentNetworkConnector();
      networkSettings.SetNetworkConnector(networkConnector);

      paymentModule.SetNetworkSettings(networkSettings);
    }

    private static void OnPaymentInitialized(bool didSuccessfullyInitialize, string message)
    {
      InitializationStatus previousStatus = initializationStatus;
      initializationStatus = didSuccessfullyInitialize
        ? InitializationStatus.SuccessfullyInitialized
        : InitializationStatus.AttemptedInitializationButFailed;

      if (!IsShopAvailable)
      {
        GGLog.LogWarning("Failed to Initialize the Payment Service --> " + message, LogMessageType.Payment);

        retryInitializationTimer.UpdateEndTimeStamp(TimeUtil.RealTimeSinceStartup + kShopRetryDelay);

        // also let other managers initialize even when shop is not available, the rest of the app will handle this otherwise
        if (initializePromise.State == Statuses.Pending)
          initializePromise.Resolve();
      }
      else
      {
        Action postPackageAction = null;
        if (previousStatus == InitializationStatus.AttemptedInitializationButFailed)
          postPackageAction = () => { CheckForDataUpdate(true); };

        RequestPackages(postPackageAction);
      }
    }

    private static void RetryServiceInitialization()
    {
      paymentService.Init(OnPaymentInitialized);
    }

    private static void RequestPackages(Action postPackageAction = null)
    {
      if (productInfoPromise != null && productInfoPromise.State == Statuses.Pending)
        return;

      postPackageReceivedAction = postPackageAction;

      productInfoPromise = new Promise();
      paymentService.GetProductInfos();
    }

    private static void PaymentService_OnProductInfosReceived(IGamePaymentPackage[] packages)
    {
      FarmPaymentModel.SetPackages(packages);

      productInfoPromise.Resolve();

      if (initializePromise != null && initializePromise.State == Statuses.Pending)
      {
        initializePromise.Resolve();
      }

      paymentService.CheckForUnfinishedTransactions();

      if (postPackageReceivedAction != null)
      {
        postPackageReceivedAction();
        postPackageReceivedAction = null;
      }
    }

    private static void PaymentService_OnProductInfosFailed(PaymentErrorVO error)
    {
      if (productInfoPromise.State == Statuses.Pending)
      {
        string errorMessage = "OnProductInfoFailed: " + error.ErrorCode + " --> " + error.Description;
        GGLog.LogError(errorMessage, LogMessageType.Payment);
        productInfoPromise.Reject(new Exception(errorMessage));
        //we might retry, after an interval (5 minutes)
        DefaultTimer retryInfoRequestTimer =
          new DefaultTimer("Retry Request Payment Packages", TimeUtil.RealTimeSinceStartup + 300f,
            OnRetryRequestPackagesTimer);
        TimeService.ScheduleTimer(retryInfoRequestTimer);
      }

      //we cancel any post package received action
      postPackageReceivedAction = null;

      if (initializePromise != null && initializePromise.State == Statuses.Pending)
      {
        initializePromise.Resolve();
      }
    }

    private static void OnRetryRequestPackagesTimer()
    {
      RequestPackages();
      productInfoPromise.Then(() =>
      {
        OfferCharacteristicsServerAction.Send(PlayerService.MyPlayerId, null, null);
      }, null);
    }

    public static int GamePackageCount => FarmPaymentModel.GamePackageCount;

    public static IPromise BuyPackage(PaymentOffer paymentOffer, string trackingSuffix = "")
    {
      Tracking.SendShopFunnel(ShopStep.checkout, String.Empty);
      Tracking.SendShopFunnel(ShopStep.selected_game_package,
        "#" + paymentOffer.OfferType.nameId + trackingSuffix);
      Promise promise = new Promise();

      if (paymentOffer.GamePaymentPackage != null)
      {
        if (buyPromise == null)
        {
          buyPromise = promise;
          int amount = paymentOffer.OfferType.resourceReward.Length;

          int bonusAmount = 0;
          bool isCoins = amount > 0 && paymentOffer.OfferType.resourceReward[0].resourceId == (int) ResourcesType.Coins;
          if (isCoins)
          {
            int coinAmount = paymentOffer.OfferType.resourceReward[0].amount;
            bonusAmount = SubscriptionBuffUtils.GetRewardBonusGoldBuffValue(coinAmount);
          }

          CustomPaymentData customPaymentData = CustomPaymentData.Create(paymentOffer, bonusAmount);

          paymentOffer.GamePaymentPackage.CustomData = customPaymentData.ToString();
          string key = CustomPaymentData.GetPrefKeyForPackage(paymentOffer.GamePaymentPackage.ProductIdentifier);

          PlayerPreferencesStorageService.AddOrReplaceValue(key, paymentOffer.GamePaymentPackage.CustomData);
          PlayerPrefs.SetString(key, paymentOffer.GamePaymentPackage.CustomData);
          PlayerPrefs.Save();

          paymentService.BuyPackage(paymentOffer.GamePaymentPackage);
        }
        else
        {
          GGLog.LogWarning("Buying a package while other is in progress!", LogMessageType.Payment);
          ConfirmationDialogProperties properties = new ConfirmationDialogProperties
          {
            HeaderText = Localize.Text("pendingPaymentDialog_title"),
            BodyText = Localize.Text("pendingPaymentDialog_desc")
          };
          UIService.OpenDialog(
            new OpenDialogVO(Generated.ScreenIdentifierType.ConfirmationDialogIdentifier, properties,
              DialogPriority.Foreground));
          promise.Reject(new Exception("Buying a package while other is in progress!"));
        }
      }
      else
      {
        GGLog.LogWarning("Passed package is null!", LogMessageType.Payment);
        promise.Reject(new Exception("Passed package is null!"));
      }

      return promise;
    }

    public static void OnSubscriptionPurchaseSuccess(string packageId, string prefKeyForPackage)
    {
      PaymentService_OnPurchaseSuccess(packageId);
      ConfirmationSubscriptionView(prefKeyForPackage);
    }

    private static void PaymentService_OnPurchaseSuccess(string packageId)
    {
      IGamePaymentPackage package = FarmPaymentModel.GetPackage(packageId);
      if (package != null)
      {
        package.CustomData = String.Empty;
      }

      PackageCustomDataManager.Instance.RemoveCustomData(packageId);
      string prefKey = CustomPaymentData.GetPrefKeyForPackage(packageId);
      PlayerPreferencesStorageService.RemoveValue(prefKey);

      PlayerPrefs.DeleteKey(prefKey);
      PlayerPrefs.Save();

      if (buyPromise != null)
      {
        buyPromise.Resolve();
        buyPromise = null;
      }

      PaymentSuccessful.Dispatch(FarmPaymentModel.GetPackage(packageId));
    }

    private static void ConfirmationSubscriptionView(string prefKeyForPackage)
    {
      CustomPaymentData customPaymentData;
      if (!CustomPaymentData.TryParseFromString(prefKeyForPackage, out customPaymentData))
        return;

      ConfirmationDialogProperties properties = new ConfirmationDialogProperties();

      UIService.OpenDialog(new OpenDialogVO(new ScreenIdentifier("ConfirmationDialog", "Default"),
        properties, DialogPriority.Foreground));
    }

    private static void PaymentService_OnPurchaseFailed(PaymentErrorVO error)
    {
      Tracking.OnPaymentFailed(error);

      if (error.ErrorCode == -1005 || error.ErrorCode == 2) // -1005: Android user closed the dialog
      {
        PaymentCanceled.Dispatch();

        if (buyPromise != null)
        {
          buyPromise.Reject(new Exception("Purchase was canceled by user"));
          buyPromise = null;
        }
      }
      else
      {
        string errorMessage = "OnPurchaseFailed: " + error.ErrorCode + " --> " + error.Description +
                              " for package ID---> " + error.PackageId;
        GGLog.LogWarning(errorMessage, LogMessageType.Payment);

        if (buyPromise != null)
        {
          buyPromise.Reject(new Exception(errorMessage));
          buyPromise = null;
        }

        PaymentFailed.Dispatch();
      }
    }

    #region NetworkConnector

    public static void NotifyAboutPaymentPackageListResponse(int errorCode, string packageListJson)
    {
      networkConnector.OnPaymentPackageListResponse.Dispatch(errorCode, packageListJson);
    }

    public static void NotifyAboutFinishTransactionResponse(bool wasSuccessful)
    {
      networkConnector.OnFinishTransactionResponse.Dispatch(wasSuccessful);
    }

    public static void NotifyAboutOpenTransactionListResponse(List<string> transactions)
    {
      networkConnector.OnOpenTransactionListResponse.Dispatch(transactions);

      ShowPayoutHandler showPayout = new ShowPayoutHandler(PaymentVerified, transactions);
      showPayout.ShowPayoutForOpenTransactions();
    }

    public static void NotifyAboutVerifyPaymentReceiptResponse(int phpResponseCode, string phpResponse)
    {
      networkConnector.OnVerifyPaymentReceiptResponse.Dispatch(phpResponseCode, phpResponse);
    }

    #endregion

    private static void InitializeMandatoryOffers()
    {
      FarmPaymentModel.ClearMandatoryOffers();
      IList<PaymentOffer> paymentOffers = new List<PaymentOffer>(8);

      purchaseOfferGroupType[] purchaseOffers = BalancingDataModel.GetBalancingData<purchaseOfferGroupType>();
      string notFoundPackages = null;
      for (int i = 0; i < purchaseOffers.Length; i++)
      {
        purchaseOfferGroupType purchaseOffer = purchaseOffers[i];
        if (NeedHideExclusiveOffer(purchaseOffer))
          continue;

        //we want to show only the offers that are and the ones that has AllPackages flag
        //the others are a part of another logic that picks a package to show at a given moment
        if (purchaseOffer.showAllPackages)
        {
          ReplaceOfferGroupIfNeeded(ref purchaseOffer);

          if (purchaseOffer == null)
            continue;

          for (int j = 0; j < purchaseOffer.purchaseOffer.Length; j++)
          {
            purchaseOfferType packageInfo = purchaseOffer.purchaseOffer[j];
            IGamePaymentPackage paymentPackage = FarmPaymentModel.GetPackageById(packageInfo.shopPackageIdPart,
              purchaseOffer.offerType);

            if (paymentPackage == null)
            {
              if (notFoundPackages == null)
              {
                notFoundPackages = packageInfo.shopPackageIdPart;
              }
              else
              {
                notFoundPackages += ", " + packageInfo.shopPackageIdPart;
              }
            }
            else
            {
              PaymentOffer paymentOffer = PaymentOffer.Create((uint)purchaseOffer.Id, 0f, purchaseOffer, packageInfo,
                paymentPackage);
              paymentOffers.Add(paymentOffer);
            }
          }
        }
      }

      if (notFoundPackages != null)
        GGLog.LogWarning("No package found for ids: " + notFoundPackages, LogMessageType.Payment);

      FarmPaymentModel.SetMandatoryPackages(paymentOffers);
    }

    public static void CreateOffersFromMessage(
      RepeatedField<OfferParam> messageOfferHead, RepeatedField<uint> messageOfferBody,
      uint messageOfferDuration, RepeatedField<uint> messageNextOfferBody, uint messageNextOfferDuration,
      int shiftLevel)
    {
      purchaseOfferShiftlevelType currentShiftLevel =
        BalancingDataService.GetBalancingData<purchaseOfferShiftlevelType>(shiftLevel);

      if (IsShopAvailable && currentShiftLevel != null)
      {
#if UNITY_EDITOR && FORCE_LOGS
        LogOffersReceived(messageOfferHead, messageOfferBody, messageOfferDuration, messageNextOfferBody,
          messageNextOfferDuration);
#endif

        IList<PaymentOffer> mandatoryPackages = FarmPaymentModel.GetMandatoryPackages();

        if (mandatoryPackages == null || mandatoryPackages.Count == 0)
          InitializeMandatoryOffers();

        string[] shiftLevelPackageParts = currentShiftLevel.packageOrder.Split(',');

        float now = TimeUtil.RealTimeSinceStartup;

        IList<PaymentOffer> headSales = CreateHeadSales(messageOfferHead, shiftLevelPackageParts, now);
        IList<PaymentOffer> bodySales = CreateRegularSales(messageOfferBody, messageOfferDuration,
          shiftLevelPackageParts, now, kHeadOfferPricePointPackSize);
        IList<PaymentOffer> bodyNextSales = CreateRegularSales(messageNextOfferBody, messageNextOfferDuration,
          shiftLevelPackageParts, now, kHeadOfferPricePointPackSize);

        FarmPaymentModel.SetOffers(headSales, bodySales, bodyNextSales);
      }
      else
      {
        FarmPaymentModel.SetOffers(new List<PaymentOffer>(0), new List<PaymentOffer>(0),
          new List<PaymentOffer>(0));
      }

      UnityEventHook.Paused -= OnApplicationPaused;
      UnityEventHook.Resumed -= OnApplicationResumed;

      UnityEventHook.Paused += OnApplicationPaused;
      UnityEventHook.Resumed += OnApplicationResumed;
    }

    private static PaymentOffer CreateOfferFromBalancing(purchaseOfferGroupType offerData, int shiftLevelPackagePartsStartIndex)
    {
      ReplaceOfferGroupIfNeeded(ref offerData);
      
      if (offerData == null)
        return null;

      purchaseOfferShiftlevelType currentShiftLevel =
        BalancingDataService.GetBalancingData<purchaseOfferShiftlevelType>(ShiftLevel);
      purchaseOfferCharacteristicType characteristic = offerData.maxPurchasesSpecified
        ? BalancingDataService.GetBalancingData<purchaseOfferCharacteristicType>(
          offerData.purchaseOfferCharacteristicId)
        : null;

      string[] shiftLevelPackageParts = currentShiftLevel.packageOrder.Split(',');

      float now = TimeUtil.RealTimeSinceStartup;

      purchaseOfferType typeInsideGroup;
      IGamePaymentPackage gamePaymentPackage;

      if (!GetTypeAndPackageFromGroupForShiftLevel(shiftLevelPackageParts, offerData,
        shiftLevelPackagePartsStartIndex, out typeInsideGroup, out gamePaymentPackage))
        return null;

      float endTimestamp = characteristic != null && characteristic.durationSpecified
        ? now + characteristic.duration
        : now + 600f;

      PaymentOffer paymentOffer = PaymentOffer.Create((uint) offerData.purchaseOfferCharacteristicId,
        endTimestamp, offerData, typeInsideGroup, gamePaymentPackage);

      return paymentOffer;
    }

    public static void ReplaceOffer(PaymentOffer paymentOffer, int index)
    {
      purchaseOfferGroupType[] offerGroupTypeList = BalancingDataService.GetBalancingData<purchaseOfferGroupType>();
      List<purchaseOfferGroupType> candidates = new List<purchaseOfferGroupType>();
     
      string groupTypeOfferType = paymentOffer.GroupType.offerType;
      
      foreach (purchaseOfferGroupType offerGroupType in offerGroupTypeList)
      {
        if (NeedHideExclusiveOffer(offerGroupType))
          continue;
        
        if (offerGroupType.offerType.Equals(groupTypeOfferType) && offerGroupType.purchaseOfferCharacteristicId != paymentOffer.CharacteristicId)
        {
          candidates.Add(offerGroupType);
        }
      }

      if (candidates.Count <= 0)
      {
        return;
      }
      
      purchaseOfferGroupType offerData = candidates[UnityEngine.Random.Range(0, candidates.Count)];
      
      PaymentOffer json = CreateOfferFromBalancing(offerData, index);

      FarmPaymentModel.ReplaceOfferInOfferStream(paymentOffer, json);

      Tracking.SendShopFunnel(ShopStep.offer_refreshed, "#" + paymentOffer.GamePaymentPackage.ProductIdentifierOriginal);
    }

    [System.Diagnostics.Conditional("FORCE_LOGS")]
    private static void LogOffersReceived(
      IEnumerable<OfferParam> messageOfferHead, IEnumerable<uint> messageOfferBody,
      uint messageOfferDuration, IEnumerable<uint> messageNextOfferBody, uint messageNextOfferDuration)
    {
      float now = TimeUtil.RealTimeSinceStartup;
      StringBuilder sb = new StringBuilder();
      sb.AppendLine("Head Sales:");
      foreach (OfferParam msg in messageOfferHead)
      {
        sb.AppendLine($"Id: {msg.Id}, remainingTime: {msg.Duration + now}");
      }

      sb.Length = 0;
      sb.AppendLine("currentBodyOffers:");
      foreach (uint msg in messageOfferBody)
      {
        sb.AppendLine($"Id: {msg}, remainingTime: {messageOfferDuration + now}");
      }

      sb.Length = 0;
      sb.AppendLine("nextBodyOffers:");
      foreach (uint msg in messageNextOfferBody)
      {
        sb.AppendLine($"Id: {msg}, remainingTime: {messageNextOfferDuration + now}");
      }
    }

    private static IList<PaymentOffer> CreateRegularSales(IReadOnlyList<uint> messageOffers,
      uint messageOfferDuration, IReadOnlyList<string> shiftLevelPackageParts, float now, int shiftPartOffset)
    {
      IList<PaymentOffer> offers = new List<PaymentOffer>(messageOffers.Count);

      for (int i = 0, count = messageOffers.Count; i < count; i++)
      {
        uint offerId = messageOffers[i];
        purchaseOfferGroupType offerData = BalancingDataService.GetBalancingData<purchaseOfferGroupType>((int) offerId);

        if (NeedHideExclusiveOffer(offerData))
          continue;

        ReplaceOfferGroupIfNeeded(ref offerData);
        if (offerData == null)
          continue;

        purchaseOfferType typeInsideGroup;
        IGamePaymentPackage gamePaymentPackage;

        if (!GetTypeAndPackageFromGroupForShiftLevel(shiftLevelPackageParts, offerData,
          shiftPartOffset + i, out typeInsideGroup, out gamePaymentPackage))
          continue;

        offers.Add(PaymentOffer.Create(offerId, now + messageOfferDuration, offerData,
          typeInsideGroup, gamePaymentPackage));
      }

      return offers;
    }

    /// <summary>
    /// We create a list of pair of PaymentOffers from server message:
    /// they all contain the same OfferParam and
    /// the first element of the pair contains the price point of the first element of the current shop step group and
    /// the second element of the pair contains the price point of the second element of the current shop step group
    /// This way we can add HeadPaymentOffer with DifferentPricePoint support.
    /// </summary>
    private static IList<PaymentOffer> CreateHeadSales(IReadOnlyCollection<OfferParam> messageOfferHead,
      IReadOnlyList<string> shiftLevelPackageParts, float now)
    {
      int originalItemsCount = messageOfferHead.Count * kHeadOfferPricePointPackSize;
      List<OfferParam> filteredMessageOfferHead = new List<OfferParam>(originalItemsCount);
      List<string> pricePointIdsForThisOffer = new List<string>(originalItemsCount);
      
      foreach (OfferParam offerParam in messageOfferHead)
      {
        purchaseOfferGroupType offerData = BalancingDataService.GetBalancingData<purchaseOfferGroupType>((int) offerParam.Id);

        if (NeedHideExclusiveOffer(offerData))
          continue;

        filteredMessageOfferHead.Add(offerParam);
        pricePointIdsForThisOffer.Add(shiftLevelPackageParts[0]);

        if (string.IsNullOrEmpty(offerData.fixedShopPackagePartId))
        {
          filteredMessageOfferHead.Add(offerParam);
          pricePointIdsForThisOffer.Add(shiftLevelPackageParts[1]);
        }
      }
      
      int itemsCount = filteredMessageOfferHead.Count;

      IList<PaymentOffer> headSales = new List<PaymentOffer>(itemsCount);
      for (int i = 0; i < itemsCount; i++)
      {
        OfferParam offerParam = filteredMessageOfferHead[i];
        purchaseOfferGroupType offerData = BalancingDataService.GetBalancingData<purchaseOfferGroupType>((int) offerParam.Id);
        ReplaceOfferGroupIfNeeded(ref offerData);
        if (offerData == null)
          continue;

        purchaseOfferType typeInsideGroup;
        IGamePaymentPackage gamePaymentPackage;

        if (!GetTypeAndPackageFromGroupForShiftLevel(pricePointIdsForThisOffer, offerData,
          i, out typeInsideGroup, out gamePaymentPackage))
          continue;

        headSales.Add(PaymentOffer.Create(offerParam.Id, now + offerParam.Duration, offerData,
          typeInsideGroup, gamePaymentPackage));
      }

      return headSales;
    }

    private static bool GetTypeAndPackageFromGroupForShiftLevel(
      IReadOnlyList<string> shiftLevelPackageParts, purchaseOfferGroupType group,
      int shiftLevelPackagePartsStartIndex, out purchaseOfferType typeInsideGroup,
      out IGamePaymentPackage gamePaymentPackage)
    {
      if (!string.IsNullOrEmpty(group.fixedShopPackagePartId))
      {
        IGamePaymentPackage package = FarmPaymentModel.GetPackageById(group.fixedShopPackagePartId,
          group.offerType);
        if (package != null)
        {
          foreach (purchaseOfferType offerType in group.purchaseOffer)
          {
            if (offerType.shopPackageIdPart == group.fixedShopPackagePartId)
            {
              typeInsideGroup = offerType;
              gamePaymentPackage = package;
              return true;
            }
          }

          GGLog.LogWarning(
            $"Package group {group.Id} defines fixedPricePoint {group.fixedShopPackagePartId} but no offer has it",
            LogMessageType.Payment);
        }
      }

      string targetShopIndex = shiftLevelPackagePartsStartIndex < shiftLevelPackageParts.Count
        ? shiftLevelPackageParts[shiftLevelPackagePartsStartIndex]
        : shiftLevelPackageParts[shiftLevelPackageParts.Count - 1];

      foreach (purchaseOfferType offerType in group.purchaseOffer)
      {
        if (offerType.shopPackageIdPart == targetShopIndex)
        {
          IGamePaymentPackage package = FarmPaymentModel.GetPackageById(targetShopIndex, group.offerType);
          if (package != null)
          {
            typeInsideGroup = offerType;
            gamePaymentPackage = package;
            return true;
          }
        }
      }

      typeInsideGroup = null;
      gamePaymentPackage = null;
      return false;
    }

    /// <summary>
    /// Check if any offer already happened > remaining > 0 and if so, check for new data from server
    /// </summary>
    public static void TryGetPaymentOffers(out PaymentOffer headSale1, out PaymentOffer headSale2,
      out IList<PaymentOffer> bodyOffers)
    {
      CheckForDataUpdate();

      FarmPaymentModel.TryGetPaymentOffers(out headSale1, out headSale2, out bodyOffers);
    }

    public static PaymentOffer GetTeasedPaymentOffer()
    {
      FarmPaymentModel.TryGetPaymentOffers(out PaymentOffer headOffer1, out PaymentOffer headOffer2,
        out IList<PaymentOffer> bodyOffers);

      if (EditorPaymentOffer != null)
        return EditorPaymentOffer;

      if (headOffer1 != null)
        return headOffer1;
      if (headOffer2 != null)
        return headOffer2;

      if (bodyOffers != null && bodyOffers.Count > 0)
        return bodyOffers[0];

      IList<PaymentOffer> mandatoryPackages = FarmPaymentModel.GetMandatoryPackages();
      return mandatoryPackages.Count > 0 ? mandatoryPackages[0] : null;
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    private static void GetEditorTeasedPaymentOffer(PaymentOffer headOffer1, PaymentOffer headOffer2,
      ICollection<PaymentOffer> bodyOffers)
    {
      List<PaymentOffer> paymentOffersList = new List<PaymentOffer>();
      if (headOffer1 != null)
        paymentOffersList.Add(headOffer1);
      if (headOffer2 != null)
        paymentOffersList.Add(headOffer2);
      if (bodyOffers != null && bodyOffers.Count > 0)
        paymentOffersList.AddRange(bodyOffers);

      IList<PaymentOffer> mandatoryPackages = FarmPaymentModel.GetMandatoryPackages();
      if (mandatoryPackages.Count > 0)
        paymentOffersList.AddRange(mandatoryPackages);

      EditorPaymentOffer = paymentOffersList.Count == 0
        ? null
        : paymentOffersList[TestForcedOfferIndex % paymentOffersList.Count];
    }

    public static void CheckForDataUpdate(bool forcedUpdate = false)
    {
      if (FarmPaymentModel.ShiftLevelNeedsUpdate && !isAlreadyRequestingShiftLevelInfo)
      {
        isAlreadyRequestingShiftLevelInfo = true;
        ShiftLevelInfoServerCommand.Send(() =>
        {
          isAlreadyRequestingShiftLevelInfo = false;
          CheckCharacteristicsForUpdate(true);
        }, errorCode =>
        {
          isAlreadyRequestingShiftLevelInfo = false;
          CheckCharacteristicsForUpdate(forcedUpdate);
        });
      }
      else
      {
        CheckCharacteristicsForUpdate(forcedUpdate);
      }
    }

    private static void CheckCharacteristicsForUpdate(bool forcedUpdate)
    {
      if (IsShopAvailable && !isAlreadyCheckingForOfferCharacteristics)
      {
        bool dataNeedsUpdate = FarmPaymentModel.NeedsDataUpdate();
        if (dataNeedsUpdate || forcedUpdate)
        {
          isAlreadyCheckingForOfferCharacteristics = true;
          OfferCharacteristicsServerAction.Send(PlayerModel.MyPlayerId, () =>
            {
              isAlreadyCheckingForOfferCharacteristics = false;
            },
            errorCode =>
            {
              isAlreadyCheckingForOfferCharacteristics = false;
            });
        }
      }
    }

    static void SetUpdateOfferRefreshTimer()
    {
      float offerBlockEndTimestamp = FarmPaymentModel.GetNearestExpirationTimestamp();
      checkForDataUpdateTimer.Cancel();
      checkForDataUpdateTimer.UpdateEndTimeStamp(offerBlockEndTimestamp + TimeUtil.RealTimeSinceStartup);
      checkForDataUpdateTimer.UpdateCallback(() => { CheckCharacteristicsForUpdate(false); });
      TimeService.ScheduleTimer(checkForDataUpdateTimer);
    }

    private static void OnApplicationPaused(float f)
    {
      FarmPaymentModel.TryGetPaymentOffers(out PaymentOffer headSale1, out PaymentOffer headSale2,
        out IList<PaymentOffer> bodyOffers);
      float earliestTimestamp = 0f;

      if (headSale1 != null)
        earliestTimestamp = headSale1.ExpirationTimestamp;
      else if (bodyOffers != null && bodyOffers.Count > 0)
      {
        earliestTimestamp = bodyOffers[0].ExpirationTimestamp;
      }

      //this covers the first case there is no pause yet registered
      if (Mathf.Approximately(earliestTimestamp, 0f))
        earliestTimestamp = TimeUtil.RealTimeSinceStartup;

      nextOfferShow = earliestTimestamp;
    }

    private static void OnApplicationResumed(float f)
    {
      CheckForDataUpdate();
      ShowSaleOffer();
    }

    public static void ShowSaleOffer()
    {
      //this if is to force show a body offer to the player, when we reach one of the levels 
      //in the Rare Offer purchase offer group type.
      int currentPlayerLevel = PlayerService.MyPlayer.Level;
      purchaseOfferGroupType purchaseOffer = GetPurchaseOfferWithPromoteOfferAtLevel(currentPlayerLevel);
      bool forceOfferShow = purchaseOffer != null &&
                            CanForcePromoteOfferAtLevel(currentPlayerLevel, purchaseOffer);

      //we don't want to show the offer on launch, only after the player goes to background and resumes the game
      if (forceOfferShow)
      {
        string promoteOfferAtLevelKey = purchaseOffer.name + kPromoteOfferAtLevelKeySuffix;
        PlayerPrefs.SetInt(promoteOfferAtLevelKey, currentPlayerLevel);

        ShopClickSource source = ShopClickSource.ForcedOffer;
        bool isInPresentingMode = true;
        DialogPriority priority = DialogPriority.Enqueue;
        ResourcesType desiredResource = ResourcesType.None;
        int forcedCharacteristicId = purchaseOffer.purchaseOfferCharacteristicId;
        OpenPaymentDialog(source, isInPresentingMode, priority, desiredResource, forcedCharacteristicId);
        //after showing the offer, lets make a call to Paused (the logic in there shouldn't bore down if the dialog is already opened)
        OnApplicationPaused(0f);
      }
      else if (nextOfferShow <= TimeUtil.RealTimeSinceStartup && !TutorialService.IsTutorialOrTeachingActive)
      {
        OpenPaymentDialog(ShopClickSource.ForcedOffer, true);
        //after showing the offer, lets make a call to Paused (the logic in there shouldn't bore down if the dialog is already opened)
        OnApplicationPaused(0f);
      }
    }

    private static bool CanForcePromoteOfferAtLevel(int currentPlayerLevel, purchaseOfferGroupType purchaseOffer)
    {
      int maxPromoteOfferLevelReached = GetMaxPromoteOfferLevelReached(currentPlayerLevel, purchaseOffer);
      string offerName = purchaseOffer.name;
      bool hasBeenShown = HasPromoteOfferBeenShown(offerName, maxPromoteOfferLevelReached);

      bool forceOfferShow = !hasBeenShown && maxPromoteOfferLevelReached > 0;

      return forceOfferShow;
    }

    private static int GetMaxPromoteOfferLevelReached(int currentPlayerLevel, purchaseOfferGroupType purchaseOffer)
    {
      int[] promoteOfferLevels = GetLevelsArrayFromPurchaseOffer(purchaseOffer);
      int maxPromoteOfferLevelReached = 0;
      for (int i = promoteOfferLevels.Length - 1; i >= 0; i--)
      {
        if (currentPlayerLevel >= promoteOfferLevels[i])
        {
          maxPromoteOfferLevelReached = promoteOfferLevels[i];
          break;
        }
      }

      return maxPromoteOfferLevelReached;
    }

    private static int[] GetLevelsArrayFromPurchaseOffer(purchaseOfferGroupType purchaseOffer)
    {
      string[] levelsString = purchaseOffer.promoteOfferAtLevel.Replace(" ", string.Empty).Split(',');
      int[] levelsInt = new int[levelsString.Length];
      for (int i = 0; i < levelsString.Length; i++)
      {
        int.TryParse(levelsString[i], out levelsInt[i]);
      }

      return levelsInt;
    }

    private static bool HasPromoteOfferBeenShown(string offerName, int promoteOfferLevelReached)
    {
      string promoteOfferAtLevelKey = offerName + kPromoteOfferAtLevelKeySuffix;
      bool hasBeenShown = PlayerPrefs.HasKey(promoteOfferAtLevelKey) &&
                          PlayerPrefs.GetInt(promoteOfferAtLevelKey) >= promoteOfferLevelReached;

      return hasBeenShown;
    }

    private static purchaseOfferGroupType GetPurchaseOfferWithPromoteOfferAtLevel(int currentPlayerLevel)
    {
      foreach (purchaseOfferGroupType purchaseOffer in BalancingDataService.GetBalancingData<purchaseOfferGroupType>())
      {
        if (NeedHideExclusiveOffer(purchaseOffer))
          continue;
        
        bool purchaseOfferHasPromoteOfferAtLevel = !string.IsNullOrEmpty(purchaseOffer.promoteOfferAtLevel);
        if (!purchaseOfferHasPromoteOfferAtLevel)
          continue;

        bool purchaseOfferCanBePurchasedMoreTimes = CanPurchaseMore(purchaseOffer);
        if (!purchaseOfferCanBePurchasedMoreTimes)
          continue;

        int maxPromoteOfferLevelReached = GetMaxPromoteOfferLevelReached(currentPlayerLevel, purchaseOffer);
        bool hasBeenShown = HasPromoteOfferBeenShown(purchaseOffer.name, maxPromoteOfferLevelReached);
        if (!hasBeenShown)
        {
          // We only consider one PurchaseOfferGroupType, the first one found
          return purchaseOffer;
        }
      }

      return null;
    }

    private static bool CanPurchaseMore(purchaseOfferGroupType purchaseOffer)
    {
      OfferTrackerService.OfferPurchaseAvailability offerCanBePurchasedMoreTimes =
        OfferTrackerService.GetOfferPurchaseAvailability(purchaseOffer.purchaseOfferCharacteristicId);
      bool purchaseOfferCanBePurchasedMoreTimes = (offerCanBePurchasedMoreTimes &
                                                   OfferTrackerService.OfferPurchaseAvailability.LimitReached) == 0;

      return purchaseOfferCanBePurchasedMoreTimes;
    }

    public static void SetShiftLevel(int newShiftLevel, int newRemainingTime)
    {
      FarmPaymentModel.SetShiftLevel(newShiftLevel, newRemainingTime);
    }

    public static int ShiftLevel => FarmPaymentModel.ShiftLevel;
    public static bool IsPayUser => FarmPaymentModel.ShiftLevel > 0;

    public static void OpenPaymentDialog(ShopClickSource source, bool isInPresentingMode = false,
      DialogPriority priority = DialogPriority.Enqueue, ResourcesType desiredResource = ResourcesType.None,
      int forcedCharacteristicId = -1)
    {
      if (IsShopAvailable)
      {
        Tracking.TrackShopOpen(source);

        PaymentDialogProperties properties = forcedCharacteristicId != -1
          ? new PaymentDialogProperties(isInPresentingMode, forcedCharacteristicId)
          : new PaymentDialogProperties(isInPresentingMode, desiredResource);
        UIService.OpenDialog(new OpenDialogVO(Generated.ScreenIdentifierType.PaymentDialogIdentifier,
          properties, priority));
      }
      else if (source != ShopClickSource.ForcedOffer)
      {
        ConfirmationDialogProperties properties = new ConfirmationDialogProperties
        {
          HeaderText = Localize.Text("alert_connectionLost_title"),
          IsCloseButtonVisible = true,
          BodyText = Localize.Text("alert_noShopConnection_desc"),
          ConfirmButtonTextId = Localize.Text(Localize.Text("confirm")),
          IsConfirmButtonClosingDialog = true,
          IsConfirmButtonVisible = true,
          IsCancelButtonVisible = false
        };

        UIService.OpenDialog(new OpenDialogVO(new ScreenIdentifier("ConfirmationDialog", "ShopNotAvailable"),
          properties, DialogPriority.Foreground));
      }
    }
    
    public static IList<PaymentOffer> GetMandatoryPackages()
    {
      return FarmPaymentModel.GetMandatoryPackages();
    }

    public static bool IsOfferMandatory(PaymentOffer paymentOffer)
    {
      if (paymentOffer == null) return false;

      int offerId = paymentOffer.GroupType.Id;
      IList<PaymentOffer> mandatoryPackages = FarmPaymentModel.GetMandatoryPackages();
      for (int i = 0; i < mandatoryPackages.Count; i++)
      {
        PaymentOffer p = mandatoryPackages[i];
        int id = p.GroupType.Id;
        if (id == offerId)
          return true;
      }

      return false;
    }

    public static void ReplaceOfferGroupIfNeeded(ref purchaseOfferGroupType group)
    {
      ReplaceOfferGroupIfNeeded(ref group, 0);
    }

    private static void ReplaceOfferGroupIfNeeded(ref purchaseOfferGroupType group, int depth)
    {
      replacementType[] replacements = group.replacement;

      if (replacements == null || replacements.Length == 0)
        return;

      foreach (replacementType r in replacements)
      {
        if (!IsReplacementActive(r))
          continue;

        bool replacementGroupIdValid = r.replacementIdSpecified && r.replacementId != 0;
        if (!replacementGroupIdValid)
        {
          group = null;
          return;
        }

        purchaseOfferGroupType replacedGroup =
          BalancingDataService.GetBalancingData<purchaseOfferGroupType>(r.replacementId);
        if (replacedGroup == null)
        {
          GGLog.LogWarning("No definition found for purchase offer group replacement with id: " + r.replacementId,
            LogMessageType.Payment);
          return;
        }

        group = replacedGroup;
        depth++;

        if (depth > kMaxReplacementDepth)
        {
          GGLog.LogWarning(
            "Maximum replacement depth reached. Potentially you created a loop of replacements, check with balancing. Otherwise you might want to increase the max depth count, but more than 5 is crazy. Current replacement type: " +
            replacedGroup.Id, LogMessageType.Payment);
          return;
        }

        ReplaceOfferGroupIfNeeded(ref group, depth);
        return;
      }
    }

    private static bool IsReplacementActive(replacementType conditions)
    {
      if (conditions.maxPlayerLevelSpecified &&
          PlayerService.MyPlayer.Level <= conditions.maxPlayerLevel)
        return true;

      if (conditions.maxCoopLevelSpecified)
      {
        var myCoop = CoopService.MyCoop;
        int coopLevel = myCoop?.Level ?? 0;
        if (coopLevel <= conditions.maxCoopLevel)
          return true;
      }

      if (conditions.minContractSlotsSpecified)
      {
        const int currentMarketId = 1;
        int unlockedContractSlots = MarketModel.GetUnlockedContractSlotsCount(currentMarketId);
        if (unlockedContractSlots >= conditions.minContractSlots)
          return true;
      }

      if (conditions.growingGoldCompleted)
      {
        int growingGoldOfferId = BalancingDataService.Constants.growingGoldOfferId;
        OfferTrackerService.OfferPurchaseAvailability growingGoldAvailability =
          OfferTrackerService.GetOfferPurchaseAvailability(growingGoldOfferId);
        if ((growingGoldAvailability & OfferTrackerService.OfferPurchaseAvailability.OwnsOffer) != 0)
        {
          var group = BalancingDataService.GetBalancingData<purchaseOfferGroupType>(growingGoldOfferId);
          if (group != null)
          {
            var packagesForGroupType = GoldGrowthUtils.GetPackagesForGroupType(group);
            bool allPackagesPurchased = AreAllPackagesPurchased(packagesForGroupType);
            if (allPackagesPurchased)
              return true;
          }
        }
      }

      return false;
    }

    public static PaymentOfferType GetOfferType(PaymentOffer paymentOffer)
    {
      if (paymentOffer == null)
        return PaymentOfferType.Unknown;

      if (IsSubscriptionOffer(paymentOffer.GroupType.Id.ToString()))
        return PaymentOfferType.Subscription;

      if (paymentOffer.OfferType.resourceReward.Length > 1)
      {
        return PaymentOfferType.SingleOffer;
      }
      
      return BalancingDataService.Constants.growingGoldOfferId == paymentOffer.CharacteristicId
        ? PaymentOfferType.GrowthBasedOffer
        : PaymentOfferType.BundledOffer;
    }

    private static bool AreAllPackagesPurchased(IEnumerable<packageType> packagesForGroupType)
    {
      foreach (packageType package in packagesForGroupType)
      {
        GoldGrowthCollectPackageVO.CollectedStatus collectedStatus = GoldGrowthUtils.GetStatusForPackage(package);

        if (collectedStatus != GoldGrowthCollectPackageVO.CollectedStatus.Collected)
          return false;
      }

      return true;
    }

    public static void EnqueueActionWhenProductsAreAvailable(IWhenProductsAvailableAction actionToEnqueue)
    {
      if (FarmPaymentModel.HasAnyCharacteristicsLoaded)
        actionToEnqueue.RunWhenProductsAvailable();
      else
        enqueuedActionsForProducts.Enqueue(actionToEnqueue);
    }

    public static float GetEndTimestampFromCurrentOfferBlock()
    {
      return FarmPaymentModel.GetEndTimestampFromCurrentOfferBody();
    }
    
    public static void SetEmptyCharacteristics()
    {
      UnityEventHook.Paused -= OnApplicationPaused;
      UnityEventHook.Resumed -= OnApplicationResumed;

      UnityEventHook.Paused += OnApplicationPaused;
      UnityEventHook.Resumed += OnApplicationResumed;

      FarmPaymentModel.SetOffers(new List<PaymentOffer>(0), new List<PaymentOffer>(0), new List<PaymentOffer>(0));
    }

    public static IGamePaymentPackage GetPaymentPackage(string shopPackageIdPart, string offerType)
    {
      return FarmPaymentModel.GetPackageById(shopPackageIdPart, offerType);
    }

    public static bool IsSubscriptionOffer(string offerGroupId)
    {
      return subscriptionIds.Contains(offerGroupId);
    }

    private static bool NeedHideExclusiveOffer(purchaseOfferGroupType offerGroup)
    {
      if (offerGroup == null)
        return true;
      
      bool needHideExclusiveOffer = false;

      bool hasExclusivePlatform = !String.IsNullOrEmpty(offerGroup.exclusivePlatforms);
      needHideExclusiveOffer = hasExclusivePlatform && !offerGroup.exclusivePlatforms.Contains("googleplaystore", StringComparison.InvariantCultureIgnoreCase);
      
      return needHideExclusiveOffer;
    }
  }
}
