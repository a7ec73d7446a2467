/*
 * Works out which offer and offer group a store purchase belongs to, then sends the receipt to the
 * server for verification. RunWhenProductsAvailable first reads a six-part product identifier
 * against balancing data, or otherwise parses the custom data. If neither yields an offer, it
 * fetches saved data from the remote player preferences service asynchronously. The remote success
 * and failure callbacks both lead into ContinueToSendVerification. That method tries local
 * PlayerPrefs, then the current offer list, then a full balancing scan, and each step runs only
 * while no offer id has been found. The fields hold the purchase inputs from construction and are
 * only read afterwards.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;
using UnityEngine;

namespace PELSALIA.AoK
{
  public class FarmPaymentVerifier : IWhenProductsAvailableAction
  {
    /// <summary>
    /// Group id placeholder used before any lookup has set one; the remote-failure path passes it
    /// on unchanged.
    /// </summary>
    private const int kNoGroupId = -1;

    private readonly string store;
    private readonly string receipt;
    private readonly string productIdentifier;
    private readonly string customData;
    public FarmPaymentVerifier(string store, string receipt, string productIdentifier, string customData)
    {
      this.store = store;
      this.receipt = receipt;
      this.productIdentifier = productIdentifier;
      this.customData = customData;
    }

    public void RunWhenProductsAvailable()
    {
      string offerId = null;
      int groupId = kNoGroupId;

      // A six-part identifier is read by position: for example "a_b_c_d_x_y" splits into six parts
      // and the balancing lookup then searches for "x_y". Any other part count falls back to
      // customData, and only when customData is non-empty.
      string[] productIdentifierSplit = productIdentifier.Split('_');

      if (productIdentifierSplit.Length == 6)
      {
        TryGetOfferAndGroupFromBalancing(productIdentifierSplit, ref groupId, ref offerId);
      }
      else if (!string.IsNullOrEmpty(customData))
      {
        TryObtainCustomData(customData, ref groupId, ref offerId);
      }

      if (string.IsNullOrEmpty(offerId))
      {
        // If the remote value yields no offer, ContinueToSendVerification reads this same key from
        // local PlayerPrefs.
        var key = CustomPaymentData.GetPrefKeyForPackage(productIdentifier);

        // Asynchronous: nothing is sent before this promise settles, and both outcomes end in
        // ContinueToSendVerification.
        PlayerPreferencesStorageService.GetValueForKey(key).Then(TryParseRemotePreferences, OnRemoteSettingsFailed);
      }
      else
      {
        ContinueToSendVerification(offerId, groupId);
      }
    }

    /// <summary>
    /// A failed remote read is not fatal; verification proceeds with no offer so the local
    /// fallbacks still run.
    /// </summary>
    private void OnRemoteSettingsFailed(Exception ex)
    {
      GGLog.LogWarning(String.Format("Preferences error on server {0}", ex.Message), LogMessageType.Device);
      ContinueToSendVerification(null, kNoGroupId);
    }

    /// <summary>
    /// An offer id left null here makes ContinueToSendVerification go on to the local sources.
    /// </summary>
    private void TryParseRemotePreferences(string savedData)
    {
      string offerId = null;
      int groupId = kNoGroupId;

      TryParseSavedPreferencesString(savedData, ref offerId, ref groupId);

      ContinueToSendVerification(offerId, groupId);
    }

    /// <summary>
    /// Each fallback is guarded by the same empty check, so the earliest source that yields an
    /// offer id wins and the later ones are skipped.
    /// </summary>
    private void ContinueToSendVerification(string receivedOfferId, int receivedGroupId)
    {
      string offerId = receivedOfferId;
      int groupId = receivedGroupId;

      // if didn't find data in customData, check playerPrefs
      if (string.IsNullOrEmpty(offerId))
      {
        TryToFindOfferDataOnPlayerPreferences(productIdentifier, ref offerId, ref groupId);
      }

      if (string.IsNullOrEmpty(offerId))
      {
        TryFindFirstMatchingOfferInProductList(productIdentifier, ref offerId, ref groupId);
      }

      if (string.IsNullOrEmpty(offerId))
      {
        TryFindMatchingOfferInBalancing(productIdentifier, ref offerId, ref groupId);
      }

      if (string.IsNullOrEmpty(offerId))
      {
        GGLog.LogWarning("Really really shitty happened. Let it fail. Let it fail, let it fail... I give up!", LogMessageType.Payment);
        // Replacing null with an empty string means the request is still sent with an empty offer
        // id.
        offerId = string.Empty;
      }

      // Only verify non subs
      if (!productIdentifier.StartsWith("sub"))
      {
        // For identifiers starting with "sub" all the lookups above still run, but no request is
        // sent.
        VerifyPaymentReceiptServerAction.Send((ulong)PlayerService.MyPlayerId, store, receipt, groupId, offerId);
      }
    }

    /// <summary>
    /// Scans every offer of every group and compares shopPackageIdPart with the text after the
    /// final underscore. There is no break, so when several offers match, the last one scanned
    /// wins.
    /// </summary>
    private static void TryFindMatchingOfferInBalancing(string productIdentifier, ref string offerId, ref int groupId)
    {
      GGLog.LogWarning("Best guess failed, no valid offer found, getting balancing data", LogMessageType.Payment);
      purchaseOfferGroupType[] allOffers = BalancingDataService.GetBalancingData<purchaseOfferGroupType>();
      // For "a_b_c" this yields "c"; with no underscore LastIndexOf gives -1, so the whole
      // identifier is used.
      var productId = productIdentifier.Substring(productIdentifier.LastIndexOf('_') + 1);
      for (int i = 0; i < allOffers.Length; i++)
      {
        for (int j = 0; j < allOffers[i].purchaseOffer.Length; j++)
        {
          if (allOffers[i].purchaseOffer[j].shopPackageIdPart == productId)
          {
            groupId    = allOffers[i].Id;
            offerId    = allOffers[i].purchaseOffer[j].nameId;
          }
        }
      }
    }

    /// <summary>
    /// Checks the offers currently available in priority order: the first-time offer, then the slot
    /// offer, then the first matching rotating offer. offerId and groupId are overwritten only when
    /// one of them matches.
    /// </summary>
    private static void TryFindFirstMatchingOfferInProductList(string productIdentifier, ref string offerId, ref int groupId)
    {
      GGLog.LogWarning("Try find first matching offer in product list: " + productIdentifier, LogMessageType.Payment);
      PaymentOffer firstTimeOffer;
      PaymentOffer slotOffer;
      IList<PaymentOffer> rotatingOffers;
      FarmPaymentService.TryGetPaymentOffers(out firstTimeOffer, out slotOffer, out rotatingOffers);

      PaymentOffer firstValidValidOffer = null;

      if (firstTimeOffer != null && firstTimeOffer.GamePaymentPackage.ProductIdentifier == productIdentifier)
      {
        firstValidValidOffer = firstTimeOffer;
      }
      else if (slotOffer != null && slotOffer.GamePaymentPackage.ProductIdentifier == productIdentifier)
      {
        firstValidValidOffer = slotOffer;
      }
      else
      {
        for (int i = 0; i < rotatingOffers.Count; i++)
        {
          if (rotatingOffers[i].GamePaymentPackage.ProductIdentifier == productIdentifier)
          {
            firstValidValidOffer = rotatingOffers[i];
            break;
          }
        }
      }

      if (firstValidValidOffer != null)
      {
        offerId = firstValidValidOffer.OfferType.nameId;
        groupId = firstValidValidOffer.GroupType.Id;
        GGLog.LogWarning(string.Format("Found a valid offer for {0} --> offerId: {1} --> group: {2}", productIdentifier, offerId, groupId), LogMessageType.Payment);
      }
    }

    /// <summary>
    /// Searches the single balancing group fetched with the constant argument 22 for an offer whose
    /// shopPackageIdPart equals the last two identifier parts joined by an underscore. The last
    /// match wins, and both refs stay unchanged when nothing matches.
    /// </summary>
    private static void TryGetOfferAndGroupFromBalancing(IReadOnlyList<string> productIdentifierSplit, ref int groupId, ref string offerId)
    {
      var group = BalancingDataService.GetBalancingData<purchaseOfferGroupType>(22);
      var productIdStr = string.Format("{0}_{1}", productIdentifierSplit[4], productIdentifierSplit[5]);
      for (int i = 0; i < group.purchaseOffer.Length; i++)
      {
        if(group.purchaseOffer[i].shopPackageIdPart == productIdStr)
        {
          groupId    = group.Id;
          offerId    = group.purchaseOffer[i].nameId;
        }
      }
    }

    /// <summary>
    /// offerId is set only if customData parses and its GroupTypeId is a valid int; otherwise a
    /// warning is logged and offerId keeps its incoming value.
    /// </summary>
    private static void TryObtainCustomData(string customData, ref int groupId, ref string offerId)
    {
      CustomPaymentData paymentCustomData;
      var canParse = CustomPaymentData.TryParseFromString(customData, out paymentCustomData);
      var canParseInt = canParse && int.TryParse(paymentCustomData.GroupTypeId, out groupId);
      if (canParse && canParseInt)
      {
        offerId = paymentCustomData.OfferTypeNameId;
      }
      else
      {
        GGLog.LogWarning(String.Format("There is custom data but invalid {0}", customData), LogMessageType.Payment);
      }
    }

    /// <summary>
    /// Synchronous local counterpart of the remote lookup, using the same key from
    /// CustomPaymentData.GetPrefKeyForPackage.
    /// </summary>
    private static void TryToFindOfferDataOnPlayerPreferences(string productIdentifier, ref string offerId, ref int groupId)
    {
      var key = CustomPaymentData.GetPrefKeyForPackage(productIdentifier);
      var savedData = PlayerPrefs.GetString(key);

      TryParseSavedPreferencesString(savedData, ref offerId, ref groupId);
    }

    /// <summary>
    /// Shared parser for remote and local saved data. A null string only logs; otherwise offerId is
    /// set only when both the parse and the integer group id succeed, as in TryObtainCustomData.
    /// </summary>
    private static  void TryParseSavedPreferencesString(string savedData, ref string offerId, ref int groupId)
    {
      if (savedData != null)
      {
        CustomPaymentData paymentCustomData;
        var canParse = CustomPaymentData.TryParseFromString(savedData, out paymentCustomData);
        var canParseInt = canParse && int.TryParse(paymentCustomData.GroupTypeId, out groupId);
        if (canParse && canParseInt)
        {
          offerId = paymentCustomData.OfferTypeNameId;
        }
        else
        {
          GGLog.LogWarning(String.Format("There is custom data in player prefs but invalid {0}", savedData), LogMessageType.Payment);
        }
      }
      else
      {
        GGLog.LogWarning("No data found in player prefs!", LogMessageType.Payment);
      }
    }
  }
}
