/*
 * Shows several payment offers side by side, one per preconfigured slot, with a shared title taken
 * from the first offer. PropertiesUpdated fills the slots in order and hides any slot that gets no
 * offer; each slot keeps its own offer and runs its own purchase. Show subscribes the shared
 * listener helper and every slot's buy button, and Hide unsubscribes them and turns every points
 * badge off, so Show and Hide have to be called in pairs. The helper's callbacks fan out to every
 * slot, re-enabling all buy buttons or refreshing all badges at once.
 */
using System;
using Core.Localization;
using Core.Payment;
using PELSALIA.AoK.Generated.Balancing;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class PaymentDialogBundledContent : ADialogContent<PaymentDialogBundledContentProperties>
    {
        [Header("Header")]
        [SerializeField]
        private TMP_Text titleTextField;

        [Header("Bundled offers")]
        [SerializeField]
        private MiniDialogContent[] miniDialogContents;

        /// <summary>
        /// Created once in Load and reused; it holds the payment, app-focus and purchase-point
        /// subscriptions that Show and Hide switch on and off.
        /// </summary>
        private PaymentDialogListenerHelper listenerHelper;
        
        public override void Load()
        {
            // The null check stops a repeated Load from replacing the helper, which would leave
            // the old helper's delegates subscribed with no way to remove them.
            if (this.listenerHelper == null)
            {
                this.listenerHelper = new PaymentDialogListenerHelper(MakeBuyButtonInteractive, ShowPurchasePointBadge);
            }
        }

        public override void Show()
        {
            this.AddListeners();
        }

        public override void Hide()
        {
            this.RemoveListeners();
            
            // Badges are turned off on hide and Show does not turn them back on itself; a later
            // properties update or purchase-point event does.
            for (int i = 0; i < this.miniDialogContents.Length; i++)
            {
                this.miniDialogContents[i].SetBadgeObjectActive(false);
            }
        }

        public override void Unload()
        {
        }

        protected override void PropertiesUpdated(PaymentDialogBundledContentProperties newProperties)
        {
            // Offers beyond the slot count are logged and dropped. Example: 5 offers and 3 slots
            // log a warning and show offers 0 to 2; 2 offers and 3 slots show offers 0 and 1.
            int bundleSize = newProperties.BundledOffers.Length;
            int maxBundleSize = this.miniDialogContents.Length;
            if (bundleSize > maxBundleSize)
            {
                GGLog.LogWarning($"Attempting to add {bundleSize} offers into a dialog that can fit only {maxBundleSize} offers", LogMessageType.UserInterface);
            }

            int numOfferStepsToDisplay = Math.Min(maxBundleSize, bundleSize);

            
            for (int i = 0; i < numOfferStepsToDisplay; i++)
            {
                PaymentOffer offer = newProperties.BundledOffers[i];
                this.miniDialogContents[i].PropertiesUpdated(offer);
            }

            // Leftover slots get null so they hide and drop any offer from an earlier update; with
            // 2 offers and 3 slots only slot 2 runs here.
            for (int i = numOfferStepsToDisplay; i < maxBundleSize; i++)
            {
                this.miniDialogContents[i].PropertiesUpdated(null);
            }

            // With no offers, null disables the title and skips the funnel event; otherwise offer
            // 0 supplies both the title and the tracked name.
            PaymentOffer referenceOffer =  numOfferStepsToDisplay == 0 ? null : newProperties.BundledOffers[0];
            
            this.SetUpTitle(referenceOffer);
           
            if (referenceOffer != null)
            {
                Tracking.SendShopFunnel(ShopStep.loaded_game_package, string.Format("#{0}", referenceOffer.OfferType.nameId));
            }
        }

        /// <summary>
        /// The title comes from the given offer's group type, so in a bundle it follows the first
        /// offer only.
        /// </summary>
        private void SetUpTitle(PaymentOffer referenceOffer)
        {
            if (referenceOffer == null)
            {
                this.titleTextField.enabled = false;
                return;
            }

            this.titleTextField.text = Localize.Text(referenceOffer.GroupType.locaKeyTitle);
            this.titleTextField.enabled = true;
        }

        private void AddListeners()
        {
            this.listenerHelper.AddListeners();
            
            foreach (MiniDialogContent miniDialogContent in this.miniDialogContents)
            {
                miniDialogContent.AddListeners();
            }
        }

        private void RemoveListeners()
        {
            this.listenerHelper.RemoveListeners();
            
            foreach (MiniDialogContent miniDialogContent in this.miniDialogContents)
            {
                miniDialogContent.RemoveListeners();
            }
        }

        /// <summary>
        /// Passed to the listener helper; it re-enables every slot's button, hidden slots included.
        /// </summary>
        private void MakeBuyButtonInteractive()
        {
            foreach (MiniDialogContent miniDialogContent in this.miniDialogContents)
            {
                miniDialogContent.SetBuyButtonInteractive();
            }
        }

        private void ShowPurchasePointBadge()
        {
            foreach (MiniDialogContent miniDialogContent in this.miniDialogContents)
            {
                miniDialogContent.ShowPurchasePointBadge();
            }
        }

        /// <summary>
        /// Serializable so the slot array can be set up in the Unity inspector; each entry wires
        /// one offer's panel, reward, buy button and points badge.
        /// </summary>
        [Serializable]
        public class MiniDialogContent
        {
            [SerializeField]
            private GameObject bundleGameObject;
            
            [SerializeField]
            private RewardWidget goldReward;
            
            [Header("Buy button")]
            [SerializeField]
            private Button buyButton;

            [SerializeField]
            private TMP_Text buyButtonValueTextField;
            
            [Header("Points Badge")]
            [SerializeField]
            private GameObject pointBadgeObject;
            
            [SerializeField]
            private TMP_Text pointAmountTextfield;
            
            /// <summary>
            /// Offer shown by this slot, or null when the slot is hidden; the click and badge
            /// handlers check it before doing anything.
            /// </summary>
            private PaymentOffer displayedOffer;

            public void AddListeners()
            {
                this.buyButton.onClick.AddListener(this.OnBuyButtonClicked);
            }

            public void RemoveListeners()
            {
                this.buyButton.onClick.RemoveListener(this.OnBuyButtonClicked);
            }

            public void PropertiesUpdated(PaymentOffer currentOffer)
            {
                this.displayedOffer = currentOffer;
                
                // A null offer hides the slot and returns here, leaving the price and reward text
                // as they were.
                this.bundleGameObject.Enable(this.displayedOffer != null);
                if (this.displayedOffer == null) return;
                
                //Update buy button price text
                this.buyButtonValueTextField.text = LocalizationService.ConvertPriceString(this.displayedOffer.GamePaymentPackage.ShopData.PriceAsString);

                
                //Update resource reward to display
                if (this.displayedOffer.OfferType.resourceReward.Length > 0)
                {
                    // Only the first resource reward is shown, and the subscription bonus is
                    // computed from its amount. Example: if the bonus for 1000 coins is 0,
                    // bonusText stays null and only 1000 is shown.
                    resourceRewardType resourceRewardToDisplay = this.displayedOffer.OfferType.resourceReward[0];
                    resourceType resource = BalancingDataService.GetBalancingData<resourceType>(resourceRewardToDisplay.resourceId);
                    int coins = resourceRewardToDisplay.amount;
                    int bonus = SubscriptionBuffUtils.GetRewardBonusGoldBuffValue(coins);

                    string bonusText = bonus <= 0 ? null : string.Format("+{0}", Localize.Number(bonus, 0));
                    this.goldReward.Setup(FarmAssetConfiguration.GetResourceNameFromId(resource.id), bonusText, Localize.Number(coins, 0));
                }
                else
                {
                    this.goldReward.Clear();
                }

                // Refreshes the badge so it matches the offer just assigned.
                this.ShowPurchasePointBadge();
            }

            private void OnBuyButtonClicked()
            {
                if (displayedOffer == null)
                    return;

                // Disabled to block repeat purchases while the promise is pending; either outcome
                // re-enables it, and so can the outer helper on payment failure, cancel or app
                // focus changes.
                this.buyButton.interactable = false;

                FarmPaymentService.BuyPackage(this.displayedOffer, string.Empty).
                    Then(this.OnBuyPackageSuccessful, this.OnBuyPackageFailed);
            }

            private void OnBuyPackageFailed(Exception obj)
            {
                SetBuyButtonInteractive();
            }

            private void OnBuyPackageSuccessful()
            {
                SetBuyButtonInteractive();
            }
            
            public void SetBuyButtonInteractive()
            {
                this.buyButton.interactable = true;
            }

            public void ShowPurchasePointBadge()
            {
                // The badge shows only when the slot has an offer, a purchase-point event is
                // running and the offer grants more than zero points; every other case hides it.
                if (this.displayedOffer == null ||
                    PurchasePointEventService.GetCurrentPurchasePointEvent(FarmEventsType.PurchasePoints) == null)
                {
                    SetBadgeObjectActive(false);
                    return;
                }

                if (this.displayedOffer.OfferType.purchasePoints <= 0)
                {
                    SetBadgeObjectActive(false);
                    return;
                }

                SetBadgeObjectActive(true);
                this.pointAmountTextfield.text = Localize.Text("value_nominal_add", Localize.Number(this.displayedOffer.OfferType.purchasePoints, 0));
            }

            public void SetBadgeObjectActive(bool value)
            {
                // The badge object is optional, so a slot without one skips this.
                if (this.pointBadgeObject != null)
                {
                    this.pointBadgeObject.Enable(value);
                }
            }


        }
    }
}
