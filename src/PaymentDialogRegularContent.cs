/*
 * Fills a payment offer dialog from the current offer's data and keeps it live while shown.
 * PropertiesUpdated sets the title, starts async loads of the offer image, badge overlay and text
 * material, builds the reward list, and starts or stops a once-per-second countdown. Show and Hide
 * pair up the button, tooltip and helper listeners. Hide also stops the countdown, so it runs
 * again only after the next properties update. Image callbacks compare the loaded sprite's name
 * with the last requested name, so a late result from an earlier offer is not shown, and the later
 * handlers read the offer from oldProperties.
 */
using DG.Tweening;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using Core.Localization;
using Core.Payment;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class PaymentDialogRegularContent : ADialogContent<PaymentDialogContentProperties>, IUpdate
    {
        /// <summary>
        /// Remaining time at or below this value turns the countdown text to NegativeColor; above
        /// it the default text colour is used.
        /// </summary>
        private const float AlmostTimeOver = 300;

        /// <summary>
        /// Turns the fractional bonusGoldPercent into a percentage for display, so 0.25 becomes 25.
        /// </summary>
        private const double ToPercentageValue = 100;

        /// <summary>
        /// Appended to the offer image name to find the matching text material, so image "x" loads
        /// material "xMaterial".
        /// </summary>
        private const string MaterialSuffix = "Material";

        [Header("Header")]

        [SerializeField]
        private TMP_Text TitleTextField;

        [SerializeField]
        private TMP_Text TimeTextField;

        [SerializeField]
        private GameObject TimeContainer;

        [Header("Offer Display")]

        [SerializeField]
        private Image OfferBackground;

        [SerializeField]
        private Image OfferImage;

        [SerializeField]
        private Image OfferImageOverlay;

        [SerializeField]
        private TMP_Text OfferTextField;

        [Header("Offer Details")]

        [SerializeField]
        private TMP_Text BonusBadgeTextField;

        [SerializeField]
        private InfoButton TooltipButton;

        [SerializeField]
        private GameObject OfferDetailsContainer;

        [SerializeField]
        private RewardWidget GoldReward;

        [SerializeField]
        private PaymentOfferRewardScrollController Scroller;

        [SerializeField]
        private TMP_Text BonusWorthTextField;

        [SerializeField]
        private TMP_Text FlavourTextField;

        [SerializeField]
        private Button BuyButton;

        [SerializeField]
        private TMP_Text BuyButtonValueTextField;

        [SerializeField]
        private GameObject PointBadgeObject;

        [SerializeField]
        private TMP_Text PointAmountTextfield;

        [SerializeField]
        private Button RefreshOfferButton;

        private PaymentDialogListenerHelper ListenerHelper;

        /// <summary>
        /// Name of the last offer sprite requested; OnOfferImageSuccessful only accepts a sprite
        /// whose name equals it.
        /// </summary>
        private string RequestedOfferImage;

        /// <summary>
        /// Last requested badge sprite name, reset to null when the offer has no badge.
        /// </summary>
        private string RequestedOfferOverlay;

        /// <summary>
        /// Tracks registration with TimeService so StartUpdateTimerIfRequired registers at most
        /// once while the countdown runs.
        /// </summary>
        private bool IsUpdateCallActive;

        /// <summary>
        /// Result of the A/B test lookup made in Load; SetupOfferDetails combines it with the offer
        /// group's data to decide whether the refresh button is visible.
        /// </summary>
        private bool IsInRefreshButtonTestGroup;

        public override void Load()
        {
            Scroller.Init();
            
            // Created once and reused across later loads. Its callbacks re-enable the buy button
            // and refresh the point badge from the stored properties.
            if (ListenerHelper == null)
            {
                ListenerHelper = new PaymentDialogListenerHelper(MakeBuyButtonInteractive, ShowPurchasePointBadge);
            }

            IsInRefreshButtonTestGroup = AbTestService.IsPlayerInAbTestGroup(ABTestType.RefreshOfferButton, PlayerService.MyPlayerId);
            RefreshOfferButton.gameObject.Enable(IsInRefreshButtonTestGroup);
        }

        public override void Show()
        {
            // Reset here because OnBuyButtonClicked disables the button until the purchase promise
            // settles.
            BuyButton.interactable = true;

            AddListeners();

            // Refreshes the countdown text at once rather than waiting for the first TimeService
            // tick; it returns early if no properties are stored yet.
            UpdateCall();
        }

        public override void Hide()
        {
            RemoveListeners();
            // The badge stays hidden until ShowPurchasePointBadge finds a current event and a
            // positive point count.
            PointBadgeObject.Enable(false);
        }

        public override void Unload() { }

        protected override void PropertiesUpdated(PaymentDialogContentProperties newProperties)
        {
            SetupTitle(newProperties);

            SetupOfferDisplay(newProperties);

            SetupOfferDetails(newProperties);

            // Decided per offer, so an offer without expiry stops a countdown left over from the
            // previous offer.
            StartUpdateTimerIfRequired(newProperties);
        }

        private void SetupTitle(PaymentDialogContentProperties dialogProperties)
        {
            TitleTextField.text = Localize.Text(dialogProperties.CurrentOffer.GroupType.locaKeyTitle);
            TitleTextField.enabled = true;
        }

        private void SetupOfferDisplay(PaymentDialogContentProperties dialogProperties)
        {
            var offer = dialogProperties.CurrentOffer;

            // The image references are optional; each block runs only when its reference is
            // assigned.
            if (OfferBackground != null)
            {
                OfferBackground.enabled = true;
            }

            if (OfferImage != null)
            {
                // The previous sprite is cleared and hidden before the async request, so the old
                // offer's image never appears beside the new offer's text.
                OfferImage.enabled = false;
                OfferImage.sprite = null;

                RequestedOfferImage = offer.GroupType.imageName;
                
                // The eyecatcher text stays hidden and only reappears when OnTextMaterialLoaded
                // receives its material.
                OfferTextField.Enable(false);

                AssetBundleService.Get<Sprite>(RequestedOfferImage).Then(OnOfferImageSuccessful, OnOfferImageFailed);
                AssetBundleService.Get<Material>(string.Format("{0}{1}", RequestedOfferImage, MaterialSuffix)).Then(OnTextMaterialLoaded, (e) => GGLog.LogError("Could not load offer text material: " + e, LogMessageType.Assets));
            }

            if (OfferImageOverlay != null)
            {
                OfferImageOverlay.enabled = false;
                OfferImageOverlay.sprite = null;
                // Reset so a late badge from the previous offer no longer matches in
                // OnOfferOverlayImageLoaded.
                RequestedOfferOverlay = null;

                if (!string.IsNullOrEmpty(offer.GroupType.badgeName))
                {
                    RequestedOfferOverlay = offer.GroupType.badgeName;
                    AssetBundleService.Get<Sprite>(RequestedOfferOverlay).Then(OnOfferOverlayImageLoaded, OnOfferOverlayFailed);
                }
            }
        }

        private void SetupOfferDetails(PaymentDialogContentProperties dialogProperties)
        {
            PaymentOffer offer = dialogProperties.CurrentOffer;

            double bonus = offer.OfferType.bonusGoldPercent;
            // A bonusGoldPercent of 0.25 shows as 25, with no decimals.
            BonusBadgeTextField.SetText(Localize.Text("value_percentage_add", Localize.Number(bonus * ToPercentageValue, 0)));
            ShowPurchasePointBadge(dialogProperties);

            FlavourTextField.text = Localize.Text(offer.GroupType.locaKeyFlavour);
            BonusWorthTextField.text = Localize.Text("purchaseOffer_bonusWorthGold", Localize.Number(offer.OfferType.bonusGoldValue, 0));
            BuyButtonValueTextField.text = LocalizationService.ConvertPriceString(((IPaymentPackage)offer.GamePaymentPackage).ShopData.PriceAsString);

            int rewardCount = offer.OfferType.resourceReward.Length;
            // The first reward's amount is the base for the subscription bonus gold buff; with no
            // rewards it is 0.
            int baseGold = rewardCount > 0 ? offer.OfferType.resourceReward[0].amount : 0;

            var rewardVos = new List<PaymentOfferRewardVO>(offer.OfferType.resourceReward.Length);

            // Reward 0 fills the GoldReward widget and later rewards go to the scroller list, so a
            // list index runs one behind i.
            for (int i = 0; i < rewardCount; ++i)
            {
                resourceRewardType resourceReward = offer.OfferType.resourceReward[i];
                resourceType resource = BalancingDataService.GetBalancingData<resourceType>(resourceReward.resourceId);

                if (i == 0)
                {
                    GoldReward.Setup(FarmAssetConfiguration.GetResourceNameFromId(resource.id), null, Localize.Number(resourceReward.amount, 0));
                }
                else
                {
                    // Resource id 2 gets the bonus gold label instead of the resource's own
                    // localisation key.
                    var rewardVo = new PaymentOfferRewardVO()
                    {
                        iconName = FarmAssetConfiguration.GetResourceNameFromId(resource.id),
                        description = (resource.id == 2) ? Localize.Text("purchaseOffer_bonusGold") : Localize.Text(resource.locaKey),
                        value = resourceReward.amount
                    };
                    rewardVos.Add(rewardVo);

                    // Insert subscription buff reward for bonus gold
                    if (i == 1)
                    {
                        // Checked only once, at the second reward, and the buff row is added only
                        // when its value is positive.
                        int subscriptionBonusGold = SubscriptionBuffUtils.GetRewardBonusGoldBuffValue(baseGold);
                        if (subscriptionBonusGold > 0)
                        {
                            PaymentOfferRewardVO subscriptionBonusGoldReward = SubscriptionBuffUtils.CreateRewardVOForBonusGoldBuff(subscriptionBonusGold);

                            // With rewards [gold, id 2, wood] the list becomes [id 2, buff, wood].
                            // With [gold, wood, ...] the buff is inserted at i - 1 = 0, ahead of
                            // wood.
                            bool isBonusGoldOffer = (resource.id == 2);
                            if (isBonusGoldOffer)
                            {
                                rewardVos.Add(subscriptionBonusGoldReward);
                            }
                            else
                            {
                                rewardVos.Insert(i - 1, subscriptionBonusGoldReward);
                            }
                        }
                    }
                }
            }

            OfferDetailsContainer.Enable(true);
            
            if (rewardVos.Count > 0)
            {
                Scroller.SetData(rewardVos, 0);
            }
            else
            {
                Scroller.SetData(rewardVos, -1);
            }
            
            OfferTextField.text = Localize.Text(dialogProperties.CurrentOffer.GroupType.locaKeyEyecatcher);
            // Narrows the visibility set in Load: the button also needs a non-empty offerType on
            // the offer group.
            RefreshOfferButton.gameObject.Enable(IsInRefreshButtonTestGroup && !String.IsNullOrEmpty(dialogProperties.CurrentOffer.GroupType.offerType));

            // The tracked id is the offer's nameId prefixed with "#".
            Tracking.SendShopFunnel(ShopStep.loaded_game_package, String.Format("#{0}", offer.OfferType.nameId));
        }

        private void StartUpdateTimerIfRequired(PaymentDialogContentProperties dialogProperties)
        {
            PaymentOffer offer = dialogProperties.CurrentOffer;
            // An ExpirationTimestamp of zero means the offer has no expiry; any value further than
            // Single.Epsilon from zero starts the countdown.
            bool doesExpire = Math.Abs(offer.ExpirationTimestamp) > Single.Epsilon;

            if (!doesExpire)
            {
                // Moving from an expiring offer to a non-expiring one unregisters the tick and
                // hides the time container.
                if (IsUpdateCallActive)
                {
                    TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);
                    IsUpdateCallActive = false;
                }

                if (TimeContainer != null)
                {
                    TimeContainer.Enable(false);
                }
            }
            else
            {
                // Guards against registering twice with TimeService when properties change while
                // the countdown already runs.
                if (!IsUpdateCallActive)
                {
                    TimeService.AddUpdateCall(this, UpdateIntervall.EverySecond);
                    IsUpdateCallActive = true;

                    if (TimeContainer != null)
                    {
                        TimeContainer.Enable(true);
                    }
                }

                // Runs at once so the new offer's time shows without waiting for the next tick.
                UpdateCall();
            }
        }

        private void AddListeners()
        {
            ListenerHelper.AddListeners();
            BuyButton.onClick.AddListener(OnBuyButtonClicked);
            TooltipButton.Enter += OnTooltipEnter;
            TooltipButton.Exit += OnTooltipExit;
            RefreshOfferButton.onClick.AddListener(OnRefreshOfferButtonClicked);
        }

        private void RemoveListeners()
        {
            ListenerHelper.RemoveListeners();
            BuyButton.onClick.RemoveListener(OnBuyButtonClicked);
            TooltipButton.Enter -= OnTooltipEnter;
            TooltipButton.Exit -= OnTooltipExit;
            RefreshOfferButton.onClick.RemoveListener(OnRefreshOfferButtonClicked);

            // Stops the countdown and clears the flag, so the next StartUpdateTimerIfRequired
            // registers again.
            TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);
            IsUpdateCallActive = false;
        }
        
        private void OnOfferImageFailed(Exception exception)
        {
            GGLog.LogError(String.Format("Could not load offer image: {0}", exception), LogMessageType.Assets);
            OfferImage.enabled = false;
            OfferImage.sprite = null;
        }

        /// <summary>
        /// Only a sprite whose name equals RequestedOfferImage is shown; any other, such as a late
        /// result for a previous offer, hides the image.
        /// </summary>
        private void OnOfferImageSuccessful(Sprite sprite)
        {
            var name = sprite.name;
            if (RequestedOfferImage == name)
            {
                OfferImage.sprite = sprite;
                OfferImage.enabled = true;
            }
            else
            {
                OfferImage.enabled = false;
                OfferImage.sprite = null;
            }
        }

        private void OnOfferOverlayFailed(Exception exception)
        {
            GGLog.LogError(String.Format("Could not load offer image: {0}", exception), LogMessageType.Assets);
            OfferImageOverlay.enabled = false;
            OfferImageOverlay.sprite = null;
        }

        private void OnTextMaterialLoaded(Material material)
        {
            // Applies the loaded material, then reveals the eyecatcher text that SetupOfferDisplay
            // hid.
            OfferTextField.fontSharedMaterial = material;
            OfferTextField.Enable(true);
        }

        /// <summary>
        /// Uses the same name check as OnOfferImageSuccessful, but against RequestedOfferOverlay.
        /// </summary>
        private void OnOfferOverlayImageLoaded(Sprite sprite)
        {
            var name = sprite.name;
            if (RequestedOfferOverlay == name)
            {
                OfferImageOverlay.sprite = sprite;
                OfferImageOverlay.enabled = true;
            }
            else
            {
                OfferImageOverlay.enabled = false;
                OfferImageOverlay.sprite = null;
            }
        }

        private void MakeBuyButtonInteractive()
        {
            BuyButton.interactable = true;
        }

        private void OnBuyButtonClicked()
        {
            // Disabled to block repeat clicks until BuyPackage settles; both the success and
            // failure handlers re-enable it.
            BuyButton.interactable = false;
            FarmPaymentService.BuyPackage(oldProperties.CurrentOffer, string.Empty).Then(OnBuyPackageSuccessful, OnBuyPackageFailed);
        }

        private void OnBuyPackageFailed(Exception exception)
        {
            BuyButton.interactable = true;
        }

        private void OnBuyPackageSuccessful()
        {
            BuyButton.interactable = true;
        }

        /// <summary>
        /// Called by TimeService every second while registered, and directly from Show and
        /// StartUpdateTimerIfRequired.
        /// </summary>
        public void UpdateCall()
        {
            if (oldProperties == null)
            {
                return;
            }

            PaymentOffer offer = oldProperties.CurrentOffer;

            // Remaining time is clamped at zero. A timestamp of 1000 with 800 elapsed leaves 200,
            // which is not above 300, so NegativeColor is used; after expiry the text shows 0.
            float remaining = Mathf.Max(0, offer.ExpirationTimestamp - TimeUtil.RealTimeSinceStartup);
            TimeTextField.text = Localize.Duration(remaining);
            TimeTextField.color = remaining > AlmostTimeOver ? Configurations.FarmAssetConfiguration.DefaultTextColor : Configurations.FarmAssetConfiguration.NegativeColor;
        }
        
        /// <summary>
        /// Parameterless form used as the listener helper's callback; it reads the stored
        /// properties.
        /// </summary>
        private void ShowPurchasePointBadge()
        {
            ShowPurchasePointBadge(oldProperties);
        }

        /// <summary>
        /// Shows the badge only when a PurchasePoints event is current and the offer grants a
        /// positive point count; 50 points show the value_nominal_add text with 50.
        /// </summary>
        private void ShowPurchasePointBadge(PaymentDialogContentProperties properties)
        {
            if (properties == null)
            {
                return;
            }

            var currentPointEvent = PurchasePointEventService.GetCurrentPurchasePointEvent(FarmEventsType.PurchasePoints);
            if (currentPointEvent == null)
            {
                PointBadgeObject.SetActive(false);
                return;
            }

            PaymentOffer offer = properties.CurrentOffer;
            if (offer.OfferType.purchasePoints <= 0)
            {
                PointBadgeObject.SetActive(false);
                return;
            }

            PointBadgeObject.SetActive(true);
            PointAmountTextfield.text = Localize.Text("value_nominal_add", Localize.Number(offer.OfferType.purchasePoints, 0));
        }

        private void OnTooltipExit()
        {
            if (oldProperties == null)
            {
                return;
            }

            TooltipService.HideInfoBox();
        }

        private void OnRefreshOfferButtonClicked()
        {
            // Asks the payment service to replace this offer at its stored index.
            FarmPaymentService.ReplaceOffer(oldProperties.CurrentOffer, oldProperties.OfferIndex);
        }

        private void OnTooltipEnter()
        {
            if (oldProperties == null)
            {
                return;
            }

            PaymentOffer offer = oldProperties.CurrentOffer;

            // Builds the same percentage as the badge (0.25 gives 25) and shows it with the flat
            // bonus gold value, anchored at the tooltip button.
            double bonus = offer.OfferType.bonusGoldPercent * ToPercentageValue;
            int bonusGold = offer.OfferType.bonusGoldValue;

            string tooltipText = Localize.Text("purchaseOffer_bonusPercentage", Localize.Number(bonus, 0), Localize.Number(bonusGold, 0));
			TooltipService.ShowInfoBox(tooltipText, TooltipButton.transform.position, TooltipService.TopRightInfoBoxOffset, 500f);
        }
    }
}
