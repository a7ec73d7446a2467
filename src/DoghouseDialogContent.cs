/*
 * Runs one doghouse package view. PropertiesUpdated loads the package and its random pool, fills
 * the side panel's shared data object and works out the free-treat timer, and clicks from the side
 * panel then drive sending the dog. Sending checks the treat cost unless a free send is available,
 * then starts a three-second real-time coroutine that buys the package on the server while
 * UpdateCall widens a mask over the give-treat button. UpdateCall serves both the per-second timer
 * refresh and the per-frame button animation. Load must run before properties arrive, since it
 * obtains the data object from SidePanel.Init.
 */
using PELSALIA.AoK.Generated;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using JetBrains.Annotations;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using UnityEngine.UI;
using PELSALIA.AoK.Generated.Protobuf;
using PELSALIA.AoK.Generated.Balancing;
using Core.Localization;
using TMPro;

namespace PELSALIA.AoK
{
  public class DoghouseDialogContent
    : ADialogContent<DoghouseDialogContentProperties>
    , IUpdate
  {
    [SerializeField]
    private DoghouseDialogSidePanel SidePanel;
    [SerializeField]
    private GameObject BlockObject;
    [SerializeField]
    private RectTransform TreatButtonMaskTransform;
    [SerializeField]
    private PreviewImageWidget TreatImage;
    [SerializeField]
    private GameObject DogPremiumBackgroundObject;

    /// <summary>
    /// This is the same instance the side panel holds, so changes made here appear on the next
    /// SidePanel.SetData or timer update.
    /// </summary>
    private DoghouseDialogSidePanel.DoghouseSidePanelVO DataVo;
    private randomPoolType BalancingPoolData;
    private packageType BalancingPackageData;
    private bool ButtonAnimated;
    private const int AnimationDuration = 3;
    private float AnimationTime;
    private float AnimationEndTimestamp;
    private float TreatButtonTargetWidth;
    private DoghouseDialogDefinition DoghouseDialogDefinition;

    /// <summary>
    /// Back navigation is blocked while the search overlay is active.
    /// </summary>
    public override bool HasBackButtonBehavior => !BlockObject.activeSelf;

    private bool IsShowingPremiumDog;

    public override void Load()
    {
      DataVo = SidePanel.Init(OnMoreClicked, OnSendDog, OnBuyTreats);
      TreatButtonTargetWidth = TreatButtonMaskTransform.rect.width;
     
      DoghouseDialogDefinition = (DoghouseDialogDefinition)Definition;
    }

    public override void Show()
    {
      PlayerService.LimitedActionDataUpdated += OnLimitedActionUpdate;
      
      PlayerInventoryService.AddResourceChangeListener(ResourcesType.Tickets, OnDogTreatInventoryChanged);
      PlayerInventoryService.AddResourceChangeListener(ResourcesType.TicketsPremium, OnDogTreatInventoryChanged);
    }

    public override void Hide()
    {
      PlayerService.LimitedActionDataUpdated -= OnLimitedActionUpdate;
      PlayerInventoryService.RemoveResourceChangeListener(ResourcesType.Tickets, OnDogTreatInventoryChanged);
      PlayerInventoryService.RemoveResourceChangeListener(ResourcesType.TicketsPremium, OnDogTreatInventoryChanged);
    }

    public override void Unload()
    {
    }

    protected override void PropertiesUpdated(DoghouseDialogContentProperties newProperties)
    {
      BalancingPackageData = BalancingDataService.GetBalancingData<packageType>(newProperties.DogPackageId);

      if (BalancingPackageData?.randomPoolReward != null && BalancingPackageData.randomPoolReward.Length > 0)
      {
        // The first cost entry defines the treat: its resource id sets the premium flag, the treat
        // type shown in the panel and the treat image.
        IsShowingPremiumDog = BalancingPackageData.cost[0].resourceId == 235;

        BalancingPoolData = BalancingDataService.GetBalancingData<randomPoolType>(BalancingPackageData.randomPoolReward[0].randomPoolId);
        DogPremiumBackgroundObject.Enable(IsShowingPremiumDog);
        
        // topRewards is rebuilt on each properties update, and SetData reads as many entries as
        // the panel has reward images.
        DataVo.topRewards = new string[BalancingPoolData.topReward.Length];

        for (int i = 0; i < BalancingPoolData.topReward.Length; i++)
        {
          DataVo.topRewards[i] = BalancingPoolData.topReward[i].shownIcon;
        }

        DataVo.treatType = (ResourcesType) BalancingPackageData.cost[0].resourceId;

        // Recomputes the timer and refreshes the side panel, which must happen only after
        // topRewards and treatType have been set.
        OnLimitedActionUpdate(LimitedActionType.Doghouse);
        /// Disable the result panel
        BlockObject.Enable(false);

        /// Change the sprite object to represent the new treat type
        TreatImage.Setup(FarmAssetConfiguration.GetResourceNameFromId(BalancingPackageData.cost[0].resourceId));
      }
      else
      {
        GGLog.LogError($"Defined wrong package ID for dog pool! No random reward information found! Given ID: {newProperties.DogPackageId}", LogMessageType.Balancing);
      }
    }

    private void OnMoreClicked()
    {
      RandomPoolTypeExtension.GetContentResourceLists(BalancingPoolData, out var iconNames, out var labelTexts, out var amountTexts);
      UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ScrollListDialogIdentifier, new ScrollListDialogProperties
      {
        ItemIconNames = iconNames,
        ItemLabelTexts = labelTexts,
        ItemAmountTexts = amountTexts,
        LocalizedTitle = "possibleRewards".Localize()
      }, DialogPriority.Foreground));
    }

    private void OnSendDog(int treats)
    {
      // A null timer (premium dog) or a running timer means the send costs one treat, so the
      // inventory check must pass first. A completed timer means the send is free and skips the
      // check.
      if (DataVo.freeTreatTimer == null || !DataVo.freeTreatTimer.IsComplete)
      {
        ResourceCheckerService.CheckResourceRequirements(new ResourceRequirementsParameters(new costType
            {
              resourceId = BalancingPackageData.cost[0].resourceId,
              resourceIdSpecified = true,
              amount = treats, 
              amountSpecified = true 
            },
            PlayerInventoryService.InventoryProvider).WithSuccessCallback(PlayDogSearchAnimation));
      }
      else
      {
        PlayDogSearchAnimation();
      }
    }

    private void PlayDogSearchAnimation()
    {
      PrepareTreatButton();

      UnityEventHook.StartCoroutine(SendDogForSearch());
      BlockObject.SetActive(true);
    }

    private IEnumerator SendDogForSearch()
    {
      AudioService.PlayLoopSfx(InteractionSoundType.WheelOfFortuneLoop);
      // This is a real-time wait, so the three-second delay is not affected by the timescale.
      yield return new WaitForSecondsRealtime(AnimationDuration);
      AudioService.StopLoopSfx();

      AudioService.PlayInteractionSound(InteractionSoundType.WheelOfFortuneWin);
      
      // The purchase is sent only after the wait, using the package id from oldProperties, and the
      // overlay is then cleared.
      BuyDogPackageServerAction.Send(oldProperties.DogPackageId);

      BlockObject.SetActive(false);
    }

    private void PrepareTreatButton()
    {
      // Subtracting AnimationDuration from this end timestamp gives the start time that UpdateCall
      // measures from.
      AnimationEndTimestamp = TimeUtil.RealTimeSinceStartup + AnimationDuration;
      AnimationTime = 0;
      ButtonAnimated = true;

      // Registers for the default interval, which is separate from the per-second registration
      // used by the timer.
      TimeService.AddUpdateCall(this);

      SidePanel.UpdateGiveTreatButtonSprite(DoghouseDialogDefinition.GreyBtnBackground);
      TreatButtonMaskTransform.gameObject.SetActive(true);
    }

    private void ResetTreatButton()
    {
      ButtonAnimated = false;
      TimeService.RemoveUpdateCall(this);

      SidePanel.UpdateGiveTreatButtonSprite(DoghouseDialogDefinition.GreenBtnBackground);
      TreatButtonMaskTransform.gameObject.SetActive(false);
    }

    /// <summary>
    /// Premium dogs have no timer. Otherwise, while actions are left, the timer is set complete (0
    /// remaining of 1 total) so the panel shows the send as free. Once the limit is reached, the
    /// timer counts down the remaining reset seconds, reusing the existing timer when its total
    /// matches the default reset time.
    /// </summary>
    private void OnLimitedActionUpdate(LimitedActionType type)
    {
      if (type == LimitedActionType.Doghouse)
      {
        if (IsShowingPremiumDog)
        {
          DataVo.freeTreatTimer = null;
        }
        else
        {
          var outOfActions = PlayerService.IsActionLimitReached(type);
          if (!outOfActions)
          {
            if (DataVo.freeTreatTimer != null)
            {
              DataVo.freeTreatTimer.UpdateRemainingTime(0);
            }
            else
            {
              DataVo.freeTreatTimer = new ProgressTime(0f, 1f);
            }
          }
          else
          {
            PlayerService.GetLimitedActionResetTimes(type, out float remainingSeconds, out float defaultResetTime);
            if (DataVo.freeTreatTimer != null && Mathf.Approximately(DataVo.freeTreatTimer.TotalTime, defaultResetTime))
            {
              DataVo.freeTreatTimer.UpdateRemainingTime(remainingSeconds);
            }
            else
            {
              DataVo.freeTreatTimer = new ProgressTime(remainingSeconds, defaultResetTime);
            }
          }
        }

        // Per-second updates run only while a countdown is visible, and UpdateCall removes itself
        // once the timer completes.
        var timerVisible = DataVo.freeTreatTimer != null && !DataVo.freeTreatTimer.IsComplete;
        if (timerVisible)
        {
          TimeService.AddUpdateCall(this, UpdateIntervall.EverySecond);
          UpdateCall();
        }
        else
        {
          TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);
        }

        SidePanel.SetData();
      }
    }

    private void OnDogTreatInventoryChanged(long inventoryAmount)
    {
      SidePanel.SetData();
    }

    private static void OnBuyTreats()
    {
      UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ShopDialogIdentifier,
        new ShopMenuDialogProperties
        {
          Tab = FarmManagementTabType.TreatShop
        }, DialogPriority.Foreground));
    }

    /// <summary>
    /// Used for the progress of animation
    /// </summary>
    public void UpdateCall()
    {
      // When the countdown finishes, UpdateTimer switches the panel to the free label and the
      // per-second registration is dropped.
      if (DataVo?.freeTreatTimer != null)
      {
        if (!DataVo.freeTreatTimer.IsComplete)
        {
          SidePanel.UpdateTimerText();
        }
        else
        {
          SidePanel.UpdateTimer();
          TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);
        }
      }
      
      if (ButtonAnimated)
      {
        // This reduces to the time elapsed since the send started. For example, 1.5 s in gives
        // 1.5/3, so the mask is half of TreatButtonTargetWidth; at 3 s or more the button is
        // reset.
        AnimationTime = TimeUtil.RealTimeSinceStartup - AnimationEndTimestamp + AnimationDuration;
        float targetWidth = Mathf.Lerp(0, TreatButtonTargetWidth, AnimationTime/AnimationDuration);
        TreatButtonMaskTransform.sizeDelta = new Vector2(targetWidth, TreatButtonMaskTransform.rect.height);
        if (AnimationTime >= AnimationDuration)
        {
          ResetTreatButton();
        }
      }
    }
  }
}
