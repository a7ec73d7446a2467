/*
 * Shows the current balloon offer as a dialog. DialogShow reads the offer type and level from
 * BalloonService, fills in the title, description, countdown, price and rewards, and then picks a
 * button layout from the offer type: collect, paid, watch-ad, or free with an optional
 * double-by-ad. DialogShow adds the button listeners, the per-frame update and the PhaseChanged
 * subscription, and DialogHide removes them again, so the two must stay paired. While the dialog
 * is shown, UpdateCall refreshes the countdown, bounces the balloon and flies the birds. Ad
 * buttons stay locked until the ad service reports a video ready, which is polled through one
 * shared timer.
 */
using DG.Tweening;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace PELSALIA.AoK
{

  public class BalloonDialog : ADialogView, IUpdate
  {
    [Header("Dialog References"), SerializeField] private TMP_Text title;
    [SerializeField] private TMP_Text description;
    [SerializeField] private GameObject timeArea;
    [SerializeField] private TMP_Text timeTextfield;

    [SerializeField] private GameObject freeButtonArea;
    [SerializeField] private Button claimButton;
    [SerializeField] private ButtonWidget doubleClaimButton;

    [SerializeField] private GameObject paidButtonArea;
    [SerializeField] private Button buyButton;
    [SerializeField] private ButtonWidget videoButtonWidget;

    [SerializeField] private TMP_Text savingsTextfield;
    [SerializeField] private Image savingBadgeImage;
    [SerializeField] private Image costsIcon;
    [SerializeField] private TMP_Text costsTextfield;
    [SerializeField] private InfoButton discountInfoButton;

    [SerializeField] private RewardsScroller rewards;
    /// <summary>
    /// Scroll arrows on the rewards list appear only when the reward count is strictly greater than
    /// this value; with 3, four rewards show arrows and three do not.
    /// </summary>
    [SerializeField] private int itemScrollArrowsThreshold;

    /// <summary>
    /// Seconds left until the countdown text is next refreshed; it starts at zero, so the first
    /// UpdateCall refreshes at once.
    /// </summary>
    private float timerNextUdpate;

    [Header("Birds"), SerializeField] private RectTransform birdsTransform;
    /// <summary>
    /// Paired by index with birdsEndPoints: RollNewBird picks an index from this array's length and
    /// reads the same index from birdsEndPoints, so this array must be non-empty and that one at
    /// least as long.
    /// </summary>
    [SerializeField] private Vector2[] birdsStartPoints;
    [SerializeField] private Vector2[] birdsEndPoints;
    /// <summary>
    /// Minimum (x) and maximum (y) flight duration in seconds, rolled anew for each flight.
    /// </summary>
    [SerializeField] private Vector2 birdsTimeRange;
    /// <summary>
    /// Scale at the start (x) and at the end (y) of a flight, interpolated linearly with flight
    /// progress.
    /// </summary>
    [SerializeField] private Vector2 birdsScalingRange;

    /// <summary>
    /// State of the current bird flight: start point, vector from start to end point, elapsed
    /// seconds and total duration.
    /// </summary>
    private Vector2 currentBirdsStartPosition;
    private Vector2 currentBirdsRay;
    private float currentBirdsProgress;
    private float currentBirdsTime;

    [Header("Balloon"), SerializeField] private RectTransform balloonTransform;
    /// <summary>
    /// Bounds, in anchored coordinates, that the balloon bounces between on each axis.
    /// </summary>
    [SerializeField] private Vector2 balloonMovementMin;
    [SerializeField] private Vector2 balloonMovementMax;
    /// <summary>
    /// Units per second per axis; the sign is the current direction, and UpdateCall flips it at
    /// each bound, so this serialized value changes at runtime.
    /// </summary>
    [SerializeField] private Vector2 balloonMovementSpeed;

    [Header("Text Ids")]
    [SerializeField, LocalizedString] private string offerRanOutTextIdTitle;
    [SerializeField, LocalizedString] private string offerRanOutTextIdDesc;

    [Header("Advertisement")]
    [SerializeField] private Image videoWaitImage;
    [SerializeField] private Image videoImage;
    [SerializeField] private Image doubleClaimvideoWaitImage;
    [SerializeField] private Image doubleClaimvideoImage;
    [SerializeField, LocalizedString] private string adLoadingTextId;
    [SerializeField, LocalizedString] private string adWatchingTextId;
    [SerializeField, LocalizedString] private string doubleCollectTextId;
    /// <summary>
    /// Delay in seconds between checks of whether an ad video is ready.
    /// </summary>
    [SerializeField] private int adNotVisibleVerifyTimeInSeconds = 1;
    /// <summary>
    /// The single-ad and double-claim flows both set the end time and the callback on this one
    /// timer.
    /// </summary>
    private readonly DefaultTimer adTimer = new DefaultTimer("Balloon Ad is not ready");

    protected override void DialogLoad()
    {
      rewards.Init();
    }

    protected override void DialogUnload()
    {
      rewards.SetActive = false;
      rewards.ClearData();
    }

    protected override void DialogShow()
    {
      // With no balloon data the dialog closes itself before any listener or subscription is
      // added.
      if (!BalloonService.TryGetBalloonData(out balloonOfferContentType balloonType, out balloonOfferContentLevelType balloonLevelType))
      {
        this.CloseDialog();
        return;
      }

      this.title.text = Localize.Text(balloonType.locaKeyTitle);
      this.description.text = Localize.Text(balloonType.locaKeyDesc);

      // Runs before SetupButtonArea because the button states may hide timeArea again, for example
      // CollectButtonState on an Ad balloon whose video was already watched.
      this.SetupTime(balloonType);

      this.SetupPayment(balloonType, balloonLevelType);
      this.SetupButtonArea(balloonType);

      this.claimButton.onClick.AddListener(this.OnClaimedClicked);
      this.doubleClaimButton.AddButtonListener(this.OnDoubleClaimedClicked);
      this.buyButton.onClick.AddListener(this.OnBuyClicked);
      this.videoButtonWidget.AddButtonListener(this.OnWatchVideoClicked);

      this.SetupRewards(balloonType, balloonLevelType);

      TimeService.AddUpdateCall(this, UpdateIntervall.EveryUpdate);

      BalloonService.PhaseChanged += OnBalloonPhaseChanged;
      // Puts the birds at a fresh start point before they are made visible.
      RollNewBird();
      this.birdsTransform.gameObject.SetActive(true);
    }

    protected override void DialogHide()
    {
      TimeService.RemoveUpdateCall(this, UpdateIntervall.EveryUpdate);
      this.birdsTransform.gameObject.SetActive(false);

      this.claimButton.onClick.RemoveListener(this.OnClaimedClicked);
      this.doubleClaimButton.RemoveButtonListener(this.OnDoubleClaimedClicked);
      this.buyButton.onClick.RemoveListener(this.OnBuyClicked);
      this.videoButtonWidget.RemoveButtonListener(this.OnWatchVideoClicked);

      // Handlers are attached only by SetupPayment for paid offers with a discount; in C#,
      // removing a handler that was never added does nothing.
      if (this.discountInfoButton != null)
      {
        this.discountInfoButton.Enter -= this.OnDiscountEnter;
        this.discountInfoButton.Exit -= OnDiscountExit;
      }

      BalloonService.PhaseChanged -= OnBalloonPhaseChanged;
      // Cancels any pending ad-ready check started by LoadRewardedVideo or
      // LoadDoubleRewardedVideo.
      if (this.adTimer != null)
      {
        TimeService.CancelTimer(this.adTimer);
      }
    }

    /// <summary>
    /// Handles the buy button the same way as the claim button: the balloon is consumed through
    /// BalloonService and the dialog closes.
    /// </summary>
    private void OnBuyClicked()
    {
      BalloonService.ConsumeBalloon();
      CloseDialog();
    }

    /// <summary>
    /// After the video, records a Double collect, switches to the collect layout and reloads the
    /// rewards, which SetupRewards now doubles; if the balloon data is gone the dialog closes
    /// instead. LoadDoubleRewardedVideo is handed to the ad service as the second callback.
    /// </summary>
    private void OnDoubleClaimedClicked()
    {
      AdvertisementService.ShowRewardedVideo(() =>
      {
        BalloonService.SetAdCollect(BalloonAdCollectType.Double);
        CollectButtonState();

        if (BalloonService.TryGetBalloonData(out balloonOfferContentType balloonType, out balloonOfferContentLevelType balloonLevelType))
        {
          this.SetupRewards(balloonType, balloonLevelType);
        }
        else
        {
          CloseDialog();
        }
      }, LoadDoubleRewardedVideo);
    }

    private void OnClaimedClicked()
    {
      BalloonService.ConsumeBalloon();
      CloseDialog();
    }

    /// <summary>
    /// Closing without claiming is reported to BalloonService after the base close logic has run.
    /// </summary>
    protected override void OnCloseButtonClicked()
    {
      base.OnCloseButtonClicked();
      BalloonService.NonBalloonInteraction();
    }

    /// <summary>
    /// A watched video only records the Ad collect and shows the collect button; the balloon is
    /// consumed later, when the claim button is clicked.
    /// </summary>
    private void OnWatchVideoClicked()
    {
      AdvertisementService.ShowRewardedVideo(() =>
      {
        BalloonService.SetAdCollect(BalloonAdCollectType.Ad);
        CollectButtonState();
      }, LoadRewardedVideo);
    }

    private void SetupTime(balloonOfferContentType balloonType)
    {
      BalloonTypes balloonTypeEnum = (BalloonTypes)balloonType.balloonOfferTypeId;
      // Free and DoubleFree offers show no countdown; every other type, for example Pay, shows the
      // remaining time.
      bool timerVisible = balloonTypeEnum != BalloonTypes.Free && balloonTypeEnum != BalloonTypes.DoubleFree;
      this.timeArea.SetActive(timerVisible);

      if (timerVisible)
      {
        float visibleSeconds = BalloonService.VisualRemainingTime;
        this.timeTextfield.text = Localize.Duration(visibleSeconds);
      }
    }

    private void SetupButtonArea(balloonOfferContentType balloonType)
    {
      BalloonTypes balloonTypeEnum = (BalloonTypes)balloonType.balloonOfferTypeId;
      // A type not listed here leaves the button areas as they were.
      switch (balloonTypeEnum)
      {
        case BalloonTypes.Free:
          CollectButtonState();
          break;
        case BalloonTypes.Pay:
          this.PaidButtonState();
          break;
        case BalloonTypes.Ad:
          // An ad that was watched but not yet collected goes straight to the collect button, so
          // reopening the dialog does not ask for a second video.
          if (BalloonService.HasAdToCollect != BalloonAdCollectType.None)
          {
            CollectButtonState();
          }
          else
          {
            if (AdvertisementService.IsVideoReadyToShow())
            {
              AdWatchButtonState(true);
            }
            else
            {
              // With no video ready, this shows the locked loading state and starts polling.
              LoadRewardedVideo();
            }
          }
          break;
        case BalloonTypes.DoubleFree:
          if (BalloonService.HasAdToCollect != BalloonAdCollectType.None)
          {
            CollectButtonState();
          }
          else
          {
            FreeDoubleState();
          }
          break;
      }
    }

    /// <summary>
    /// If a video is ready, unlocks the watch button. Otherwise it locks the button with the
    /// loading text and schedules adTimer to fire adNotVisibleVerifyTimeInSeconds from now, for
    /// example 1 second. The timer callback goes through VerifyIsAdReadyToShow, which unlocks the
    /// button once a video is ready.
    /// </summary>
    private void LoadRewardedVideo()
    {
      if (AdvertisementService.IsVideoReadyToShow())
      {
        AdWatchButtonState(true);
      }
      else
      {
        AdWatchButtonState(false);
        adTimer.UpdateEndTimeStamp(this.adNotVisibleVerifyTimeInSeconds + TimeUtil.RealTimeSinceStartup);
        adTimer.UpdateCallback(() =>
        {
          VerifyIsAdReadyToShow(() =>
          {
            AdWatchButtonState(true);
          });
        });
        TimeService.ScheduleTimer(adTimer);
      }
    }

    /// <summary>
    /// Same polling as LoadRewardedVideo, but it drives the double-claim button instead.
    /// </summary>
    private void LoadDoubleRewardedVideo()
    {
      if (AdvertisementService.IsVideoReadyToShow())
      {
        AdDoubleClaimWatchButtonState(true);
      }
      else
      {
        AdDoubleClaimWatchButtonState(false);
        adTimer.UpdateEndTimeStamp(this.adNotVisibleVerifyTimeInSeconds + TimeUtil.RealTimeSinceStartup);
        adTimer.UpdateCallback(() =>
        {
          VerifyIsAdReadyToShow(() =>
          {
            AdDoubleClaimWatchButtonState(true);
          });
        });
        TimeService.ScheduleTimer(adTimer);
      }
    }

    private void SetupPayment(balloonOfferContentType balloonType, balloonOfferContentLevelType balloonLevelType)
    {
      var balloonTypeId = balloonType.balloonOfferTypeId;
      // Only Pay balloons fill in a price and the savings badge; for other types these widgets
      // keep their previous state.
      if (balloonTypeId == (int)BalloonTypes.Pay)
      {
        this.costsTextfield.text = Localize.Number(balloonLevelType.cost.amount);
        SpriteService.ApplySprite(FarmAssetConfiguration.GetResourceNameFromId(balloonLevelType.cost.resourceId),
          ref costsIcon);

        // A discount of 0 hides the badge and any other value shows it; negative values also show
        // it because the absolute value is compared.
        var showBadge = Math.Abs(balloonLevelType.discount) > float.Epsilon;
        if (showBadge)
        {
          this.savingsTextfield.text = Localize.Percentage(balloonLevelType.discount);

          if (this.discountInfoButton != null)
          {
            this.discountInfoButton.Enter += this.OnDiscountEnter;
            this.discountInfoButton.Exit += OnDiscountExit;
          }
        }

        this.savingsTextfield.enabled = showBadge;
        this.savingBadgeImage.enabled = showBadge;
      }
    }

    /// <summary>
    /// While no video is ready, the double-claim button is locked with the loading text and the
    /// wait image; when ready, it is unlocked with the double-collect text and the video image.
    /// </summary>
    private void AdDoubleClaimWatchButtonState(bool isReadyToWatch)
    {
      doubleClaimButton.SetLocked(!isReadyToWatch);
      doubleClaimButton.SetText(Localize.Text(isReadyToWatch
        ? doubleCollectTextId
        : adLoadingTextId));
      this.doubleClaimvideoWaitImage.gameObject.SetActive(!isReadyToWatch);
      this.doubleClaimvideoImage.gameObject.SetActive(isReadyToWatch);
    }

    /// <summary>
    /// Besides the lock and the icon swap, this forces the watch-ad layout: only the video button
    /// is visible, the close button is shown and the countdown is hidden.
    /// </summary>
    private void AdWatchButtonState(bool isReadyToWatch)
    {
      this.videoButtonWidget.SetLocked(!isReadyToWatch);
      this.videoButtonWidget.SetText(Localize.Text(isReadyToWatch
        ? adWatchingTextId
        : adLoadingTextId));
      this.videoWaitImage.gameObject.SetActive(!isReadyToWatch);
      this.videoImage.gameObject.SetActive(isReadyToWatch);
      this.paidButtonArea.SetActive(false);
      this.videoButtonWidget.SetActive(true);
      this.freeButtonArea.SetActive(false);

      this.frame.CloseButton.gameObject.SetActive(true);
      this.timeArea.SetActive(false);
    }

    /// <summary>
    /// Collect layout: only the free area with the claim button is visible, and the close button is
    /// hidden while a reward waits to be collected.
    /// </summary>
    private void CollectButtonState()
    {
      this.paidButtonArea.SetActive(false);
      this.videoButtonWidget.SetActive(false);
      this.freeButtonArea.SetActive(true);
      this.frame.CloseButton.gameObject.SetActive(false);
      this.timeArea.SetActive(false);
      doubleClaimButton.SetActive(false);
    }

    /// <summary>
    /// Like the collect layout, but with the double-claim button visible; it then starts loading
    /// the video, so the button begins locked until a video is ready.
    /// </summary>
    private void FreeDoubleState()
    {
      this.freeButtonArea.SetActive(true);
      this.paidButtonArea.SetActive(false);
      this.videoButtonWidget.SetActive(false);
      this.frame.CloseButton.gameObject.SetActive(false);
      this.timeArea.SetActive(false);
      doubleClaimButton.SetActive(true);

      LoadDoubleRewardedVideo();
    }

    /// <summary>
    /// Unlike the collect states, the paid layout keeps the close button and the countdown visible.
    /// </summary>
    private void PaidButtonState()
    {
      this.freeButtonArea.SetActive(false);
      this.paidButtonArea.SetActive(true);
      this.videoButtonWidget.SetActive(false);
      this.frame.CloseButton.gameObject.SetActive(true);
      this.timeArea.SetActive(true);
    }


    private void SetupRewards(balloonOfferContentType balloonContent, balloonOfferContentLevelType balloonLevel)
    {
      var balloonType = (BalloonTypes)balloonContent.balloonOfferTypeId;
      IList<RewardVO> rewardsList;
      // Rewards are doubled only for a DoubleFree balloon whose video was watched with the Double
      // collect type; an Ad collect keeps the normal list.
      if (balloonType == BalloonTypes.DoubleFree && BalloonService.HasAdToCollect == BalloonAdCollectType.Double)
      {
        rewardsList = BalloonService.DoubleResourceRewards(balloonLevel.resourceReward, balloonLevel.pictureReward);
      }
      else
      {
        rewardsList = RewardVOFactory.ConvertToRewardVO(balloonLevel.resourceReward, balloonLevel.pictureReward);
      }

      this.rewards.SetData(rewardsList);
      this.rewards.SetActive = true;
      // With a threshold of 4, five rewards enable the arrows and four do not.
      this.rewards.SetArrowsActive = rewardsList.Count > this.itemScrollArrowsThreshold;
    }

    public void UpdateCall()
    {
      // Every movement below scales by frame time, so all speeds are in units per second.
      float dT = Time.deltaTime;

      // On refresh, one second is added rather than the timer being reset, so leftover fractions
      // carry over: at -0.02 the next refresh comes 0.98 seconds later.
      this.timerNextUdpate -= dT;
      if (this.timerNextUdpate <= 0f)
      {
        // Update timer every one second.
        this.timerNextUdpate += 1.0f;

        this.timeTextfield.text = Localize.Duration(BalloonService.VisualRemainingTime);
      }

      // Move Balloon.
      var pos = (Vector3)this.balloonTransform.anchoredPosition;
      // The direction is read before moving. On crossing a bound, the position is clamped to it
      // and the speed sign flips: with y at 95, max 100, speed 10 and dT 1, y reaches 105, is
      // clamped to 100 and the speed becomes -10.
      bool goingForwardY = balloonMovementSpeed.y > 0;
      pos.y += balloonMovementSpeed.y * dT;

      if (goingForwardY)
      {
        if (pos.y > this.balloonMovementMax.y)
        {
          pos.y = this.balloonMovementMax.y;
          balloonMovementSpeed.y *= -1f;
        }
      }
      else
      {
        if (pos.y < this.balloonMovementMin.y)
        {
          pos.y = this.balloonMovementMin.y;
          balloonMovementSpeed.y *= -1f;
        }
      }

      // The x axis bounces the same way, independently of y and with its own speed.
      bool goingForwardX = balloonMovementSpeed.x > 0;
      pos.x += balloonMovementSpeed.x * dT;
      if (goingForwardX)
      {
        if (pos.x > this.balloonMovementMax.x)
        {
          pos.x = this.balloonMovementMax.x;
          balloonMovementSpeed.x *= -1f;
        }
      }
      else
      {
        if (pos.x < this.balloonMovementMin.x)
        {
          pos.x = this.balloonMovementMin.x;
          balloonMovementSpeed.x *= -1f;
        }
      }

      this.balloonTransform.anchoredPosition = pos;

      // Move Birds.
      var birdPos = (Vector3)this.birdsTransform.anchoredPosition;
      var birdScale = this.birdsTransform.localScale;

      // Once the elapsed time reaches the flight duration, a new flight is rolled; otherwise the
      // birds advance along the current one.
      if (currentBirdsProgress >= currentBirdsTime)
      {
        RollNewBird();
      }
      else
      {
        currentBirdsProgress += dT;
        // Progress runs from 0 to about 1 and drives position and scale linearly: with a ray of
        // (200, -50) at progress 0.5, the birds sit 100 right and 25 down from the start, with the
        // scale halfway between birdsScalingRange.x and birdsScalingRange.y.
        var progressFactor = currentBirdsProgress / currentBirdsTime;
        birdPos.x = this.currentBirdsStartPosition.x + (this.currentBirdsRay.x * progressFactor);
        birdPos.y = this.currentBirdsStartPosition.y + (this.currentBirdsRay.y * progressFactor);
        var birdScalingFactor = birdsScalingRange.x + ((birdsScalingRange.y - birdsScalingRange.x) * progressFactor);
        birdScale.x = birdScalingFactor;
        birdScale.y = birdScalingFactor;
      }
      this.birdsTransform.anchoredPosition = birdPos;
      this.birdsTransform.localScale = birdScale;
    }

    private void OnBalloonPhaseChanged(BalloonPhase balloonPhase, float remainingTime)
    {
      // When the offer enters PurchaseBuffer while the dialog is open, the dialog closes and a
      // confirmation dialog tells the player the offer ran out; other phases change nothing.
      if (balloonPhase == BalloonPhase.PurchaseBuffer)
      {
        this.CloseDialog();
        var confirmationDialogProperties = new ConfirmationDialogProperties
        {
          HeaderText = Localize.Text(offerRanOutTextIdTitle),
          BodyText = Localize.Text(offerRanOutTextIdDesc)
        };
        UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ConfirmationDialogIdentifier,
          confirmationDialogProperties));
      }
    }

    private void RollNewBird()
    {
      // The integer Random.Range excludes its upper bound, so the index is always valid for
      // birdsStartPoints.
      int birdIndex = Random.Range(0, this.birdsStartPoints.Length);

      this.currentBirdsStartPosition = this.birdsStartPoints[birdIndex];
      this.currentBirdsRay = this.birdsEndPoints[birdIndex] - this.currentBirdsStartPosition;

      this.birdsTransform.anchoredPosition = this.currentBirdsStartPosition;
      // The float Random.Range picks a duration between birdsTimeRange.x and birdsTimeRange.y.
      this.currentBirdsTime = Random.Range(this.birdsTimeRange.x, this.birdsTimeRange.y);
      this.currentBirdsProgress = 0f;
    }

    /// <summary>
    /// Timer callback: if a video is ready, it cancels adTimer and runs the completion action that
    /// unlocks a button; otherwise it moves the timer's end time another
    /// adNotVisibleVerifyTimeInSeconds ahead for a further check.
    /// </summary>
    private void VerifyIsAdReadyToShow(Action complete)
    {
      if (AdvertisementService.IsVideoReadyToShow())
      {
        if (this.adTimer != null)
        {
          TimeService.CancelTimer(this.adTimer);
        }

        complete.Dispatch();
      }
      else
      {
        this.adTimer.UpdateEndTimeStamp(this.adNotVisibleVerifyTimeInSeconds + TimeUtil.RealTimeSinceStartup);
      }
    }

    /// <summary>
    /// Shows the localized discount text as an info box at the savings badge's position, using the
    /// top-right offset.
    /// </summary>
    private void OnDiscountEnter()
    {
      TooltipService.ShowInfoBox(Localize.Text("discount"), this.savingBadgeImage.transform.position,
        TooltipService.TopRightInfoBoxOffset, 500f);
    }

    private static void OnDiscountExit() =>
      TooltipService.HideInfoBox(1f);
  }
}
