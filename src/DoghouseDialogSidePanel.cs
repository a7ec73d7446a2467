/*
 * Side panel of the doghouse content. Init wires its three buttons to callbacks supplied by the
 * owner and returns the data object that the owner fills. SetData redraws the reward icons and the
 * treat line from that object: it shows the inventory count against the one-treat cost, or, when a
 * timer exists, the countdown and finally the free label. UpdateTimer and UpdateTimerText are
 * lighter per-second refreshes.
 */
using System;
using PELSALIA.AoK.Generated.Balancing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Core.Localization;

namespace PELSALIA.AoK
{
  [Serializable]
  public class DoghouseDialogSidePanel
  {
    [Header("Reward Area")]
    [SerializeField]
    private Image[] mainRewards;
    [SerializeField]
    private Button showMoreRewardsButton;

    [Header("Treats area")]
    [SerializeField]
    private TMP_Text treatsText;
    [SerializeField]
    private TMP_Text freeTimerText;
    [SerializeField]
    private Button buyTreatsButton;
    [SerializeField]
    private Button giveTreatButton;

    private System.Action OnMoreCallback;
    private System.Action<int> OnSendCallback;
    private System.Action OnBuyTreatsCallback;
    
    /// <summary>
    /// Only one treat will be needed and checked.
    /// </summary>
    private const int treatsToSend = 1;

    /// <summary>
    /// Created once and shared with the owner through Init; it is never replaced, so the owner's
    /// reference stays valid.
    /// </summary>
    private readonly DoghouseSidePanelVO dataVO = new DoghouseSidePanelVO();

    public DoghouseSidePanelVO Init(System.Action onMoreCallback, System.Action<int> onSendCallback,
      System.Action onBuyTreatsCallback)
    {
      showMoreRewardsButton.onClick.AddListener(OnMoreClicked);
      giveTreatButton.onClick.AddListener(OnGiveTreatClicked);
      buyTreatsButton.onClick.AddListener(OnBuyTreatsClicked);
      OnMoreCallback = onMoreCallback;
      OnSendCallback = onSendCallback;
      OnBuyTreatsCallback = onBuyTreatsCallback;

      return dataVO;
    }

    public void SetData()
    {
      // Indexes topRewards by the image count, so topRewards needs at least as many entries as
      // mainRewards.
      for (int i = 0; i < mainRewards.Length; i++)
      {
        SpriteService.ApplySprite(dataVO.topRewards[i], ref mainRewards[i], true, null, null);
      }

      // With no timer, the count is shown as the amount against treatsToSend; for example, 3
      // treats gives the localized pair 3 and 1. The negative material is used when the amount is
      // 0 or less.
      if (dataVO.freeTreatTimer == null)
      {
        freeTimerText.gameObject.SetActive(false);

        long amount = PlayerInventoryService.GetValue(dataVO.treatType);
        treatsText.text =
          "value_proportional_value".Localize(amount, treatsToSend);
        
        treatsText.fontSharedMaterial = amount <= 0 ? Configurations.FarmAssetConfiguration.NegativeArialMaterial : Configurations.FarmAssetConfiguration.PositiveArialMaterial;
      }
      else
      {
        freeTimerText.gameObject.SetActive(!dataVO.freeTreatTimer.IsComplete);
        UpdateTimerText();
        
        if (!dataVO.freeTreatTimer.IsComplete)
        {
          long amount = PlayerInventoryService.GetValue(dataVO.treatType);
          treatsText.text =
            "value_proportional_value".Localize(amount, treatsToSend);
          
          treatsText.fontSharedMaterial = amount == 0 ? Configurations.FarmAssetConfiguration.NegativeArialMaterial : Configurations.FarmAssetConfiguration.PositiveArialMaterial;
        }
        else
        {
          // A completed timer means the next send is free, so the count is replaced by the free
          // label.
          treatsText.text = "free".Localize();
          treatsText.fontSharedMaterial = Configurations.FarmAssetConfiguration.PositiveArialMaterial;
        }
      }
    }

    /// <summary>
    /// Lighter than SetData: it touches only the countdown and, once the timer is complete, the
    /// free label, leaving the rewards and counts as they are.
    /// </summary>
    public void UpdateTimer()
    {
      if (dataVO.freeTreatTimer != null)
      {
        freeTimerText.gameObject.SetActive(!dataVO.freeTreatTimer.IsComplete);
        if (!dataVO.freeTreatTimer.IsComplete)
        {
          UpdateTimerText();
        }
        else
        {
          treatsText.text = "free".Localize();
          treatsText.fontSharedMaterial = Configurations.FarmAssetConfiguration.PositiveArialMaterial;
        }
      }
    }

    public void UpdateTimerText()
    {
      if (dataVO.freeTreatTimer != null)
      {
        freeTimerText.text
          = "freeInTime".Localize(Core.Localization.Localize.Duration(dataVO.freeTreatTimer.RemainingTime));
      }
    }

    public void UpdateGiveTreatButtonSprite(Sprite sprite)
    {
      giveTreatButton.image.sprite = sprite;
    }

    private void OnMoreClicked()
    {
      OnMoreCallback.Dispatch();
    }

    private void OnGiveTreatClicked()
    {
      // Always requests exactly treatsToSend (one) treat.
      OnSendCallback.Dispatch(treatsToSend);
    }

    private void OnBuyTreatsClicked()
    {
      OnBuyTreatsCallback.Dispatch();
    }

    /// <summary>
    /// State shared between panel and content: a null timer means only paid sends, a running timer
    /// shows a countdown, and a completed timer allows a free send.
    /// </summary>
    public class DoghouseSidePanelVO
    {
      public ProgressTime          freeTreatTimer;
      public string[]              topRewards;
      public ResourcesType         treatType;
    }
  }
}
