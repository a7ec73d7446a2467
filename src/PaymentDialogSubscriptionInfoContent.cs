/*
 * Fills the subscription offer dialog from a PaymentOffer in its properties. It looks up the
 * subscriptionType balancing entry whose shop package id part matches the offer, lists that
 * entry's stat rewards for the player's stage in a scroller, and shows the price text and either
 * the free-trial or the buy button. Load and Unload add and remove the button listeners, Show and
 * Hide add and remove the subscription-change handler, and each subscription change re-runs the
 * whole refresh. Both buy buttons start the same purchase, which locks them until the purchase
 * promise settles either way.
 */
using System;
using System.Collections.Generic;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using Core.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class PaymentDialogSubscriptionInfoContent : ADialogContent<PaymentDialogSubscriptionContentProperties>
    {
        /// <summary>
        /// Filled with the displayed stage's stat rewards; nextMonthscrollerController below is
        /// initialised in Load but never given data in this class.
        /// </summary>
        [SerializeField] private PaymentSubscriptionRewardScrollerController scrollerController;
        [SerializeField] private PaymentSubscriptionRewardScrollerController nextMonthscrollerController;
        [SerializeField] private Button freeTrialButton;
        [SerializeField] private Button buySubscriptionButton;
        [SerializeField] private Button infoButton;
        [SerializeField] private Button termsAndConditionsButton;
        [SerializeField] private Button privacyPolicyButton;
        /// <summary>
        /// Localization keys; Localize.Url resolves them when the matching button opens the
        /// browser.
        /// </summary>
        [SerializeField, LocalizedString] private string privacyPolicyURL;
        [SerializeField, LocalizedString] private string termsAndConditionsURL;
        [SerializeField] private TMP_Text titleTextField;
        [SerializeField] private TMP_Text priceText;
        [SerializeField] private TMP_Text resetTimerText;
        [SerializeField] private TMP_Text subscribeButtonPriceText;
        [SerializeField] private TMP_Text currentMonthBenefitsTitleText;
        [SerializeField] private TMP_Text nextMonthBenefitsTitleText;
        
        /// <summary>
        /// Taken from the latest properties and read again by the buy-button price text.
        /// </summary>
        private PaymentOffer currentOffer;
        /// <summary>
        /// Balancing entry matched in PropertiesUpdated; price text, button choice, tracking and
        /// purchase all pass its id to HasFreeTrial.
        /// </summary>
        private subscriptionType currentDisplaySubscriptionData;
        private SubscriptionData currentSubscription;
        
        /// <summary>
        /// Stage of the first active subscription, or 1 when there is none, so a new buyer sees the
        /// first stage's rewards.
        /// </summary>
        private int subscriptionStage;
        private int displayedStage;

        /// <summary>
        /// Scrollers are initialised before any data arrives. The buy and free-trial buttons share
        /// one handler because the purchase path is the same and only the suffix differs.
        /// </summary>
        public override void Load()
        {
            scrollerController.Init();
            nextMonthscrollerController.Init();

            buySubscriptionButton.onClick.AddListener(OnBuySubscriptionClicked);
            freeTrialButton.onClick.AddListener(OnBuySubscriptionClicked);
            infoButton.onClick.AddListener(OnInfoButtonClicked);
            privacyPolicyButton.onClick.AddListener(OnPrivacyPolicyButtonClicked);
            termsAndConditionsButton.onClick.AddListener(OnTermsAndConditionsButtonClicked);
        }

        /// <summary>
        /// The handler is attached only while the dialog is visible, so a hidden dialog does not
        /// refresh itself.
        /// </summary>
        public override void Show()
        {
            SubscriptionsService.SubscriptionDataChanged += OnSubscriptionChanged;
        }

        public override void Hide()
        {
            SubscriptionsService.SubscriptionDataChanged -= OnSubscriptionChanged;
        }

        public override void Unload()
        {
            buySubscriptionButton.onClick.RemoveListener(OnBuySubscriptionClicked);
            freeTrialButton.onClick.RemoveListener(OnBuySubscriptionClicked);
            infoButton.onClick.RemoveListener(OnInfoButtonClicked);
            privacyPolicyButton.onClick.RemoveListener(OnPrivacyPolicyButtonClicked);
            termsAndConditionsButton.onClick.RemoveListener(OnTermsAndConditionsButtonClicked);
        }

        /// <summary>
        /// The old rewards are cleared first, so an offer that matches no stage data leaves an
        /// empty list instead of stale rows.
        /// </summary>
        protected override void PropertiesUpdated(PaymentDialogSubscriptionContentProperties newProperties)
        {
            scrollerController.ClearData();

            currentOffer = newProperties.CurrentOffer;
            titleTextField.text = Localize.Text(currentOffer.GroupType.locaKeyTitle);

            currentSubscription = SubscriptionsService.GetFirstActiveSubscription();
            // IsValidSubscription guards the stage read. With no valid subscription the stage
            // falls back to 1.
            subscriptionStage = SubscriptionsService.IsValidSubscription(currentSubscription) ? currentSubscription.SubscriptionStage : 1;
            
            // A non-subscription offer only logs a warning. The three display calls at the end
            // still run for it.
            if (FarmPaymentService.IsSubscriptionOffer(currentOffer.GroupType.Id.ToString()) == false)
            {
                GGLog.LogWarning("Tried to open the subscriptions dialog with an offer that isn't a subscription! CharacteristicId: " + newProperties.CurrentOffer.CharacteristicId, LogMessageType.Payment);
                
            }
            else
            {
                var subscriptionTypes = BalancingDataService.GetBalancingData<subscriptionType>();

                // The first entry whose shopPackageIdPart equals the offer's wins, and break stops
                // the search there. If none match, currentDisplaySubscriptionData keeps whatever
                // value it held before.
                foreach (var subscriptionType in subscriptionTypes)
                {
                    if (subscriptionType.shopPackageIdPart == currentOffer.OfferType.shopPackageIdPart)
                    {
                        currentDisplaySubscriptionData = subscriptionType;

                        displayedStage = subscriptionStage;

                        DisplaySubscriptionStage();
                        
                        break;
                    }
                }
                
                // A funnel step is sent only when a purchase is possible. The id is "#" plus the
                // offer's nameId, plus "_freeTrial" when a trial is open; for example, nameId
                // "monthly" becomes "#monthly_freeTrial".
                if (SubscriptionsService.CanBuySubscription())
                {
                    var freeTrialSuffix = SubscriptionsService.HasFreeTrial(currentDisplaySubscriptionData.id)
                        ? "_freeTrial"
                        : string.Empty;
                    Tracking.SendShopFunnel(ShopStep.offer_details, $"#{newProperties.CurrentOffer.OfferType.nameId + freeTrialSuffix}");
                }
            }
            
            // These run after the match so they read the newly selected subscription data.
            DisplayPriceText();
            DisplayCorrectSubscriptionButton();
            DisplayResetTimer();
        }

        private void DisplaySubscriptionStage()
        {
            // Only the top scroller is filled. The next-month title always shows the "coming soon"
            // text.
            DisplaySubscriptionRewards(scrollerController, currentDisplaySubscriptionData, displayedStage);

            nextMonthBenefitsTitleText.text = Localize.Text("floatingText_comingSoon");
        }

        private void DisplayResetTimer()
        {
            // The reset timer is hidden on every refresh.
            resetTimerText.gameObject.Enable(false);
        }
        
        private void DisplayPriceText()
        {
            // The price text is visible only while a free trial is available.
            if (SubscriptionsService.HasFreeTrial(currentDisplaySubscriptionData.id))
            {
                priceText.gameObject.Enable(true);
            }
            else
            {
                priceText.gameObject.Enable(false);
            }
        }
        
        private void DisplayCorrectSubscriptionButton()
        {
            // There are three cases. With a trial open, only the trial button shows. Without a
            // trial, if buying is allowed, only the buy button shows, with the store's original
            // price put into the per-month text. Otherwise both buttons are hidden.
            if (SubscriptionsService.HasFreeTrial(currentDisplaySubscriptionData.id))
            {
                freeTrialButton.gameObject.Enable(true);

                buySubscriptionButton.gameObject.Enable(false);
            }
            else if (SubscriptionsService.CanBuySubscription())
            {
                freeTrialButton.gameObject.Enable(false);

                buySubscriptionButton.gameObject.Enable(true);
                subscribeButtonPriceText.text = Localize.Text("subscription_costPerMonth_button", currentOffer.GamePaymentPackage.ShopDataOriginal.PriceAsString);
            }
            else
            {
                freeTrialButton.gameObject.Enable(false);

                buySubscriptionButton.gameObject.Enable(false);
            }
        }
            
        /// <summary>
        /// Static, so it works only on its arguments. Missing stage data leaves the scroller
        /// untouched. Each subscriptionStat becomes one row: Value is text from ValueTypeTypes,
        /// whose third argument is true only for a positive bonusValue. WasUpdated is set so the
        /// cells redraw.
        /// </summary>
        private static void DisplaySubscriptionRewards(PaymentSubscriptionRewardScrollerController scrollerControllerToFill, subscriptionType subscriptionType, int stage)
        {
            var currentSundStageData = SubscriptionsService.GetSubscriptionStageBalancingData(subscriptionType.id, stage);
            if (currentSundStageData != null)
            {
                var data = new List<PaymentSubscriptionRewardVO>(currentSundStageData.subscriptionStat.Length);
                for (int i = 0; i < currentSundStageData.subscriptionStat.Length; i++)
                {
                    var stat = currentSundStageData.subscriptionStat[i];
                    data.Add(new PaymentSubscriptionRewardVO()
                    {
                        Value = ValueTypeTypes.GetLocalizedText(stat.valueType, stat.bonusValue, stat.bonusValue > 0),
                        Description = Localize.Text(stat.locaKey),
                        IconName = stat.icon,
                        WasUpdated = true
                    });
                }

                scrollerControllerToFill.SetData(data);
            }
        }

        #region button actions
        
        private void OnBuySubscriptionClicked()
        {
            // Both buy buttons are locked before the call so a second tap cannot start a second
            // purchase.
            ChangeBuyButtonInteraction(false);
            var freeTrialSuffix = SubscriptionsService.HasFreeTrial(currentDisplaySubscriptionData.id) ? "_freeTrial" : string.Empty;
            
            // The offer comes from the properties held by the base class. The same "_freeTrial"
            // suffix rule as the tracking call applies.
            FarmPaymentService.BuyPackage(oldProperties.CurrentOffer, freeTrialSuffix).Then(OnBuyPackageSuccessful, OnBuyPackageFailed);
        }

        /// <summary>
        /// Failure and success both unlock the buttons, so the player can try again after an error.
        /// </summary>
        private void OnBuyPackageFailed(Exception exception)
        {
            ChangeBuyButtonInteraction(true);
        }

        private void OnBuyPackageSuccessful()
        {
            ChangeBuyButtonInteraction(true);
        }

        private void ChangeBuyButtonInteraction(bool state)
        {
            buySubscriptionButton.interactable = state;
            freeTrialButton.interactable = state;
        }

        private static void OnInfoButtonClicked()
        {
            // Opens a confirmation dialog with its body text left-aligned and no confirm button,
            // in front of the current dialog.
            var properties = new ConfirmationDialogProperties()
            {
                BodyTextAlignment = TextAlignmentOptions.Left,
                IsConfirmButtonVisible = false
            };
            
            UIService.OpenDialog(new OpenDialogVO(
                ScreenIdentifierType.ConfirmationDialogIdentifier, 
                properties, 
                DialogPriority.Foreground));
        }

        #endregion

        private void OnSubscriptionChanged()
        {
            // Re-runs the full refresh with the properties the base class holds, so stage, rewards
            // and buttons follow the new subscription state.
            PropertiesUpdated(oldProperties);
        }

        private void OnTermsAndConditionsButtonClicked()
        {
            // The stored key is resolved through Localize.Url before the URL is opened.
            Application.OpenURL(Localize.Url(termsAndConditionsURL));
        }

        private void OnPrivacyPolicyButtonClicked()
        {
            Application.OpenURL(Localize.Url(privacyPolicyURL));
        }
    }
}
