/*
 * Shows the rewards of a purchase offer in one of two modes chosen by the properties. Buy mode has
 * a price, a countdown and a buy button; rewarding mode has a confirm button that drops reward
 * pellets and closes the dialog. The first resource reward goes into its own gold widget, while
 * the later rewards and any subscription bonus-gold entry fill the scroller. DialogShow and
 * DialogHide add and remove the payment events, button listeners and a once-a-minute TimeService
 * update, and hiding also clears the offer, rewards and delay state. After the offer list updates,
 * the countdown stays at zero and the dialog closes once enough update calls have passed.
 */
using System;
using System.Collections.Generic;
using Core.Payment;
using PELSALIA.AoK.Generated;
using Core.Localization;
using PELSALIA.AoK.Generated.Balancing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using Object = UnityEngine.Object;

namespace PELSALIA.AoK
{
    public class PaymentMoreDialog : ADialogView<PaymentMoreDialogProperties>, IUpdate
    {
        [SerializeField] private RewardWidget goldReward;
        [SerializeField] private PaymentOfferRewardScrollController scroller;
        [SerializeField] private GameObject timeContainer;
        [SerializeField] private TMP_Text timeText;
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private Button buyButton;
        [SerializeField] private TMP_Text buyButtonText;
        [SerializeField] private Button confirmButton;
        [SerializeField] private TMP_Text rewardTitleTextField;
        [SerializeField, LocalizedString] string moreTitleId;
        [SerializeField, LocalizedString] string rewardTitleId;
        /// <summary>
        /// The number of UpdateCall ticks to wait after an offers update before closing. It is
        /// compared against delayedTime, which counts one per call.
        /// </summary>
        [SerializeField] private float delayedCloseTimeInSeconds;
        [SerializeField] private Canvas dialogCanvas;

        private PaymentOffer offer;
        private float delayedTime;
        /// <summary>
        /// Set when purchase offers update. From then on UpdateCall shows zero time and counts
        /// toward closing.
        /// </summary>
        private bool isInDelay;
        /// <summary>
        /// The scroller's rows plus any bonus entry, excluding the first resource reward, which the
        /// gold widget shows instead. OnConfirmCLicked drops a pellet for each.
        /// </summary>
        private List<PaymentOfferRewardVO> rewards;
        /// <summary>
        /// In rewarding mode the countdown and all payment event handlers do nothing.
        /// </summary>
        private bool isRewarding;

        protected override void DialogLoad() 
        {
            scroller.Init();
        }

        protected override void DialogUnload()
        {
        }

        protected override void DialogShow()
        {
            // The button is re-enabled on each show, because a purchase started in an earlier
            // showing leaves it locked.
            buyButton.interactable = true;
            FarmPaymentService.PaymentSuccessful += OnPaymentSuccessful;
            FarmPaymentService.PaymentFailed += OnPaymentFailed;
            FarmPaymentService.PaymentCanceled += OnPaymentCanceled;
            FarmPaymentService.PurchaseOffersUpdated += OnOffersUpdated;
            buyButton.onClick.AddListener(OnBuyButtonClicked);
            confirmButton.onClick.AddListener(OnConfirmCLicked);

            TimeService.AddUpdateCall(this, UpdateIntervall.EveryMinute);
        }

        protected override void DialogHide()
        {
            FarmPaymentService.PaymentSuccessful -= OnPaymentSuccessful;
            FarmPaymentService.PaymentFailed -= OnPaymentFailed;
            FarmPaymentService.PaymentCanceled -= OnPaymentCanceled;
            FarmPaymentService.PurchaseOffersUpdated -= OnOffersUpdated;
            buyButton.onClick.RemoveListener(OnBuyButtonClicked);
            confirmButton.onClick.RemoveListener(OnConfirmCLicked);
            
            // All per-offer state is reset on hide, so a reused dialog starts without the previous
            // offer's rewards or a running close delay.
            rewards = null;
            offer = null;
            delayedTime = 0;
            isInDelay = false;

            TimeService.RemoveUpdateCall(this, UpdateIntervall.EveryMinute);

            oldProperties = null;
        }

        protected override void PropertiesUpdated(PaymentMoreDialogProperties newProperties)
        {
            oldProperties = null;
            
            this.offer = newProperties.Offer;

            // A missing group or offer type cannot be displayed. The state is logged with a
            // depth-limited dump and the dialog closes right away.
            if (this.offer.GroupType == null || this.offer.OfferType == null)
            {
                GGLog.LogWarning("Offer was invalid on payout display. Offer: " + ObjectDumper.Dump(this.offer, 4, 2, ' '), LogMessageType.Payment);

                CloseDialog();
                
                return;
            }
            
            isRewarding = newProperties.IsRewarding;

            titleText.text = Localize.Text(this.offer.GroupType.locaKeyTitle);
            // Rewarding mode hides the buy button and countdown and shows confirm. Buy mode does
            // the reverse and shows the store price on the buy button.
            if (isRewarding)
            {
                rewardTitleTextField.text = Localize.Text(rewardTitleId);
                buyButton.gameObject.SetActive(false);
                confirmButton.gameObject.SetActive(true);
                timeContainer.SetActive(false);
            }
            else
            {
                rewardTitleTextField.text = Localize.Text(moreTitleId);
                buyButton.gameObject.SetActive(true);
                confirmButton.gameObject.SetActive(false);
                buyButtonText.text = this.offer.GamePaymentPackage.ShopData.PriceAsString;
                timeContainer.SetActive(true);
            }
            // Rewarding mode uses sorting order 40, buy mode 2, so the rewarding view draws above
            // canvases with orders in between.
            dialogCanvas.sortingOrder = isRewarding ? 40 : 2;

            int rewardCount = this.offer.OfferType.resourceReward.Length;
            // goldAmount is the first reward's amount, or 0 with no rewards. It is the base for
            // the subscription bonus.
            var goldAmount = rewardCount > 0 ? offer.OfferType.resourceReward[0].amount : 0;

            rewards = new List<PaymentOfferRewardVO>(rewardCount);
            for (int i = 0; i < rewardCount; i++)
            {
                var currentReward = offer.OfferType.resourceReward[i];

                var currentResource = BalancingDataService.GetBalancingData<resourceType>(currentReward.resourceId);
                // Index 0 fills the gold widget only and does not become a scroller row.
                if (i == 0)
                {
                    goldReward.Setup(FarmAssetConfiguration.GetResourceNameFromId(currentResource.id), null, Localize.Number(currentReward.amount, 0));

                    // With a single reward, the bonus row is built here, since the i == 1 branch
                    // never runs.
                    if (rewardCount == 1)
                    {
                        var bonusGoldAmount = SubscriptionBuffUtils.GetRewardBonusGoldBuffValue(goldAmount);   
                        if (bonusGoldAmount > 0)
                        {
                            var package = SubscriptionBuffUtils.CreateRewardVOForBonusGoldBuff(bonusGoldAmount);
                            rewards.Add(package);
                        }
                    }
                }
                else
                {
                    var reward = new PaymentOfferRewardVO()
                    {
                        iconName = FarmAssetConfiguration.GetResourceNameFromId(currentResource.id),
                        description =  currentResource.id == 2 ? Localize.Text("purchaseOffer_bonusGold") : Localize.Text(currentResource.locaKey),
                        value = currentReward.amount
                    };
                    rewards.Add(reward);
                    
                    // With two or more rewards, the bonus is placed at index 1. For rewards [A, B,
                    // C] with a positive bonus X: if B has resource id 2, the list becomes [B, X,
                    // C]; otherwise X is inserted at 0, giving [X, B, C].
                    if (i == 1)
                    {
                        var bonusGoldAmount = SubscriptionBuffUtils.GetRewardBonusGoldBuffValue(goldAmount);
                        if (bonusGoldAmount > 0)
                        {
                            var package = SubscriptionBuffUtils.CreateRewardVOForBonusGoldBuff(bonusGoldAmount);

                            var hasBuffbeforeEvents = currentResource.id == 2;
                            if (hasBuffbeforeEvents)
                            {
                                rewards.Add(package);
                            }
                            else
                            {
                                rewards.Insert(i - 1, package);
                            }
                        }
                    }
                }
            }

            scroller.SetData(rewards);
        }

        //TimeService update
        public void UpdateCall()
        {
            // The countdown does not run in rewarding mode.
            if (isRewarding)
            {
                return;
            }

            if (isInDelay)
            {
                // During the close delay the timer shows zero. Each call adds one, so with
                // delayedCloseTimeInSeconds at 3 the dialog closes on the third call after the
                // offers update.
                timeText.text = Localize.Duration(0);

                delayedTime++;
                if (delayedTime >= delayedCloseTimeInSeconds)
                {
                    CloseDialog();
                }
            }
            else
            {
                // The remaining time is the offer's expiry timestamp minus
                // TimeUtil.RealTimeSinceStartup.
                timeText.text = Localize.Duration(offer.ExpirationTimestamp - TimeUtil.RealTimeSinceStartup);
            }
        }

        private void OnBuyButtonClicked()
        {
            // The button stays locked until a success, failure or cancel event re-enables it.
            buyButton.interactable = false;
            FarmPaymentService.BuyPackage(offer, string.Empty);
        }

        private void OnOffersUpdated() 
        {
            // An update of the offer list starts the delayed close instead of closing at once.
            isInDelay = true;
        }

        /// <summary>
        /// Payment events re-enable the button only in buy mode. A successful payment also closes
        /// the dialog.
        /// </summary>
        private void OnPaymentFailed()
        {
            if (isRewarding)
            {
                return;
            }
            buyButton.interactable = true;
        }
        
        private void OnPaymentSuccessful(IGamePaymentPackage gamePaymentPackage)
        {
            if (isRewarding)
            {
                return;
            }
            buyButton.interactable = true;
            CloseDialog();
        }

        private void OnPaymentCanceled()
        {
            if (isRewarding)
            {
                return;
            }
            buyButton.interactable = true;
        }

        /// <summary>
        /// In rewarding mode the close button takes the confirm path, so the pellets still drop and
        /// the dialog still closes.
        /// </summary>
        protected override void OnCloseButtonClicked()
        {
            if (!isRewarding)
            {
                base.OnCloseButtonClicked();
            }
            else
            {
                //also ensure CloseDialog gets called afterwards
                OnConfirmCLicked();
            }
        }

        private void OnConfirmCLicked()
        {
            // The inventory request is sent first, then pellets are dropped for each scroller row
            // and, separately, for the first resource reward, since that one is missing from the
            // list.
            InventoryInfoServerAction.Send(PlayerService.MyPlayerId);
            if (rewards != null)
            {
                // With a full-screen dialog open, the pellets fly toward that screen's asset id.
                // Otherwise they drop at the main camera position with z set to 100, and no
                // pellets drop if there is no camera.
                if (UIService.FullScreenDialogVisible)
                {
                    var goalPos = UIService.FullScreenScreenIdentifier.AssetId;
                    for (int i = 0; i < rewards.Count; i++)
                    {
                        var reward = rewards[i];
                        RewardPelletsService.DropPellet(reward.iconName, reward.value, goalPos, false, false);
                    }
                    if (OfferRewardsExists)
                    {
                        var currentReward = offer.OfferType.resourceReward[0];
                        var currentResource = BalancingDataService.GetBalancingData<resourceType>(currentReward.resourceId);
                        RewardPelletsService.DropPellet(FarmAssetConfiguration.GetResourceNameFromId(currentResource.id), currentReward.amount, goalPos, false, false);
                    }
                }
                else
                {
                    var cam = CameraService.MainCamera;
                    if (cam != null)
                    {
                        var cameraPos = cam.CameraPosition;
                        cameraPos.z = 100;
                        for (int i = 0; i < rewards.Count; i++)
                        {
                            var reward = rewards[i];
                            RewardPelletsService.DropPellet(reward.iconName, reward.value, cameraPos);
                        }
                        if (OfferRewardsExists)
                        {
                            var currentReward = offer.OfferType.resourceReward[0];
                            var currentResource = BalancingDataService.GetBalancingData<resourceType>(currentReward.resourceId);
                            RewardPelletsService.DropPellet(FarmAssetConfiguration.GetResourceNameFromId(currentResource.id), currentReward.amount, cameraPos);
                        }
                    }
                }
            }
            else
            {
                // Without a built reward list only a warning is logged. The dialog still closes
                // below.
                GGLog.LogWarning("No rewards for the pellets!", LogMessageType.Payment);
            }

            CloseDialog();
        }

        /// <summary>
        /// True only when the offer, its type and a non-empty resourceReward array all exist, which
        /// guards the index 0 read in OnConfirmCLicked.
        /// </summary>
        private bool OfferRewardsExists => offer?.OfferType?.resourceReward != null && offer.OfferType.resourceReward.Length > 0;
    }
}
