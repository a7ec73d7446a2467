/*
 * Shows a single growing-gold offer: title, bonus percentage, price, the summed rewards of all its
 * packages and a scroller of those packages with the first collectable one preselected.
 * PropertiesUpdated rebuilds all of this from the current offer and is re-run whenever offer
 * ownership changes. Show re-enables the buy button, subscribes the listener helper, buy button,
 * tooltip and ownership events, and may play decorative coin tweens; Hide undoes each of these.
 * Load and Unload pair the info button listener that opens a help dialog. A purchase raises the
 * offer's tracked count first and lowers it again if the purchase fails.
 */
using PELSALIA.AoK.Generated;
using System;
using System.Collections.Generic;
using Core.Localization;
using Core.Payment;
using DG.Tweening;
using PELSALIA.AoK.Generated.Balancing;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Dialog content displayed for the premium packages with the new design.
    /// - <seealso cref="PaymentDialogContentProperties"/>
    /// </summary>
    public class PaymentDialogGrowthContent : ADialogContent<PaymentDialogContentProperties>
    {
        #region Serialized fields

        [Header("Header")]
        [SerializeField]
        private TMP_Text titleTextField;
        
        [Header("Offer Details")]
        [SerializeField]
        private TMP_Text bonusBadgeTextField;
        
        [SerializeField]
        private InfoButton tooltipButton;
        
        [SerializeField]
        private RewardWidget goldReward;
        
        [SerializeField]
        private PaymentOfferGrowthScrollController scroller;
        
        [SerializeField]
        private TMP_Text flavourTextField;
        
        [SerializeField]
        private Button buyButton;
        
        [SerializeField]
        private TMP_Text buyButtonValueTextField;
        
        [SerializeField]
        private GameObject pointBadgeObject;
        
        [SerializeField]
        private TMP_Text pointAmountTextfield;
        
        [SerializeField]
        private Button infoButton;
        
        [Header("Decorations")]
        [SerializeField] 
        private GameObject[] floatingDecorations;
        
        /// <summary>
        /// Lower and upper bounds, in seconds, for each decoration tween's random duration.
        /// </summary>
        [SerializeField]
        private float minSecondsAnimation = 0.4f;
        
        [SerializeField]
        private float maxSecondsAnimation = 0.9f;
        
        /// <summary>
        /// Every decoration starts its tween from this transform's position.
        /// </summary>
        [SerializeField]
        private Transform decorationInitialPosition;
        
        [SerializeField]
        private Ease easeAnimation = Ease.OutSine;

        #endregion

        #region Private members

        /// <summary>
        /// Turns the fractional bonus fields into display percentages, e.g. 0.25 becomes 25.
        /// </summary>
        private const double kToPercentageValue = 100;
        private const int kResourceToDisplayIndex = 0;
        
        /// <summary>
        /// One tween per floating decoration while the animation runs; null when stopped.
        /// </summary>
        private Tween[] decorationTweens;
        private PaymentDialogListenerHelper listenerHelper;
        private string requestedOfferImage;
        private string requestedOfferOverlay;

        #endregion

        #region OverriddenMethods

        public override void Load()
        {
            this.scroller.Init();
            
            // The null check keeps a repeated Load from replacing the helper and losing the
            // delegates subscribed through the old one.
            if (this.listenerHelper == null)
            {
                this.listenerHelper = new PaymentDialogListenerHelper(MakeBuyButtonInteractive, ShowPurchasePointBadge);
            }

            // Added here and removed in Unload, unlike the other listeners, which follow Show and
            // Hide.
            this.infoButton.onClick.AddListener(OnInfoButtonClicked);
        }

        public override void Show()
        {
            // Every showing starts with an enabled button, whatever state an earlier purchase left
            // it in.
            this.buyButton.interactable = true;
            this.AddListeners();

            // Coin tweens play only when the animations setting is on; otherwise the decorations
            // stay at their scene positions.
            if (SettingsService.GetSetting(GameSettings.SettingsAnimations))
            {
                this.ShowCoinAnimations();
            }
        }

        public override void Hide()
        {
            this.RemoveListeners();
            this.StopCoinAnimations();

            // Hidden on hide; PropertiesUpdated or a purchase-point event shows it again.
            this.pointBadgeObject.Enable(false);
        }

        public override void Unload()
        {
            this.infoButton.onClick.RemoveListener(OnInfoButtonClicked);
        }

        protected override void PropertiesUpdated(PaymentDialogContentProperties newProperties)
        {
            this.SetUpTitle(newProperties);
            this.SetUpOfferDetails(newProperties);
            this.ShowPurchasePointBadge(newProperties);
        }

        #endregion

        #region Private and Protected methods

        private void SetUpTitle(PaymentDialogContentProperties dialogProperties)
        {
            this.titleTextField.text = Localize.Text(dialogProperties.CurrentOffer.GroupType.locaKeyTitle);
            this.titleTextField.enabled = true;
        }

        private void SetUpOfferDetails(PaymentDialogContentProperties dialogProperties)
        {
            PaymentOffer offer = dialogProperties.CurrentOffer;
            uint characteristicId = offer.CharacteristicId;
            // The availability is a flag set: LimitReached hides the buy button and suppresses the
            // funnel event, and OwnsOffer is copied into every package entry.
            OfferTrackerService.OfferPurchaseAvailability purchaseAvailability = OfferTrackerService.GetOfferPurchaseAvailability((int) characteristicId);

            bool isOfferAvailable = (purchaseAvailability & OfferTrackerService.OfferPurchaseAvailability.LimitReached) == 0;
            
            this.buyButton.gameObject.Enable(isOfferAvailable);

            // Example: a bonusGoldPercent of 0.25 is passed as 25 to the percentage text.
            this.bonusBadgeTextField.SetText(Localize.Text("value_percentage_add", offer.OfferType.bonusGoldPercent * kToPercentageValue));
            this.flavourTextField.text = Localize.Text(offer.GroupType.locaKeyFlavour);
            this.buyButtonValueTextField.text = LocalizationService.ConvertPriceString(offer.GamePaymentPackage.ShopData.PriceAsString);
            
            // -1 means no ReadyToCollect package has been seen yet; the loop keeps the first one
            // it finds.
            int indexToPreselect = -1;
            List<packageType> packageTypes = GoldGrowthUtils.GetPackagesForGroupType(offer.GroupType);
            List<GoldGrowthCollectPackageVO> packagesVos = new List<GoldGrowthCollectPackageVO>(packageTypes.Count);

            long totalRewardValue = 0;
            string iconName = null;
            for (int i = 0; i < packageTypes.Count; i++)
            {
                packageType packageType = packageTypes[i];
                GoldGrowthCollectPackageVO state = CreateGoldGrowthPackageVo(packageType, purchaseAvailability.HasFlag(OfferTrackerService.OfferPurchaseAvailability.OwnsOffer));
                packagesVos.Add(state);

                // The total adds up every package's amount, while the icon ends up as the last
                // package's icon. Example: packages of 100, 200 and 300 show 600 in total.
                totalRewardValue += state.ResourceAmount;
                iconName = state.ResourceIconName;
                
                if (indexToPreselect < 0 && state.Status == GoldGrowthCollectPackageVO.CollectedStatus.ReadyToCollect)
                {
                    //No default package previously found -> overwrite with first ready to unlock package
                    indexToPreselect = i;
                }
            }
            
            //Show base gold reward
            if (iconName != null)
            {
	            // Reached once a package has set an icon name; an empty group leaves iconName null
	            // and takes the Clear branch.
	            this.goldReward.Setup(iconName, null, Localize.Text("xInTotal", Localize.Number(totalRewardValue, 0)));
            }
            else
            {
	            this.goldReward.Clear();
            }

            // With no ready package the preselection falls back to index 0. Example: of three
            // packages with only index 2 ReadyToCollect, 2 is preselected; with none ready, 0.
            indexToPreselect = Math.Max(0, indexToPreselect);

            if (packagesVos.Count > 0)
            {
                this.scroller.SetData(packagesVos, indexToPreselect);
            }
            else
            {
                // An empty list gets -1 instead of the clamped 0, because there is no entry to
                // select.
                this.scroller.SetData(packagesVos, -1);
            }

            if (isOfferAvailable)
            {
                // Funnel tracking fires only for offers whose purchase limit is not reached.
                Tracking.SendShopFunnel(ShopStep.loaded_game_package, string.Format("#{0}", offer.OfferType.nameId));
            }
        }

        /// <summary>
        /// Packages without resource rewards show an amount of 0 with the GoldIcn fallback icon;
        /// otherwise only the first reward is used.
        /// </summary>
        private static GoldGrowthCollectPackageVO CreateGoldGrowthPackageVo(packageType packageType, bool doesPlayerOwnOffer)
        {
	        resourceRewardType[] rewards = packageType.resourceReward;
	        long resourceAmount;
	        string resourceIconName;
	        if (rewards.Length > 0)
	        {
		        resourceAmount = rewards[0].amount;
		        resourceIconName = FarmAssetConfiguration.GetResourceNameFromId(rewards[0].resourceId);
	        }
	        else
	        {
		        resourceAmount = 0;
		        resourceIconName = "GoldIcn";
	        }

	        GoldGrowthCollectPackageVO state = new GoldGrowthCollectPackageVO
	        {
		        PackageId = packageType.Id,
		        RequiredLevel = packageType.requPlayerLevel,
		        ResourceAmount = resourceAmount,
		        ResourceIconName = resourceIconName,
		        Status = GoldGrowthUtils.GetStatusForPackage(packageType),
		        DoesPlayerOwnOffer = doesPlayerOwnOffer
	        };
	        return state;
        }

        private void AddListeners()
        {
	        this.listenerHelper.AddListeners();
            
            this.buyButton.onClick.AddListener(this.OnBuyButtonClicked);
            this.tooltipButton.Enter += this.OnTooltipEnter;
            this.tooltipButton.Exit += this.OnTooltipExit;

            // Ownership changes rebuild the whole view so package states and buy button visibility
            // follow the new ownership.
            OfferTrackerService.OnOfferOwnedChanged += this.OnOfferOwnedChanged;
        }

        private void RemoveListeners()
        {
	        this.listenerHelper.RemoveListeners();
            
            this.buyButton.onClick.RemoveListener(this.OnBuyButtonClicked);
            this.tooltipButton.Enter -= this.OnTooltipEnter;
            this.tooltipButton.Exit -= this.OnTooltipExit;

            OfferTrackerService.OnOfferOwnedChanged -= this.OnOfferOwnedChanged;
        }

        private void OnOfferOwnedChanged()
        {
	        // Re-runs the full update with the stored properties instead of new ones.
	        this.PropertiesUpdated(this.oldProperties);
        }

        private void OnBuyButtonClicked()
        {
	        // The tracked count is raised before the purchase starts and lowered again only on
	        // failure, so a success leaves it one higher; the button stays disabled until a
	        // callback or the listener helper re-enables it.
	        this.buyButton.interactable = false;

            OfferTrackerService.IncreaseOfferTrackedByCount((int)this.oldProperties.CurrentOffer.CharacteristicId,1);

            FarmPaymentService.BuyPackage(this.oldProperties.CurrentOffer, string.Empty)
                .Then(this.OnBuyPackageSuccessful, this.OnBuyPackageFailed);
        }

        private void OnBuyPackageFailed(Exception exception)
        {
            OfferTrackerService.IncreaseOfferTrackedByCount((int)this.oldProperties.CurrentOffer.CharacteristicId,-1);
            this.buyButton.interactable = true;
        }

        private void OnBuyPackageSuccessful()
        {
            this.buyButton.interactable = true;
        }

        /// <summary>
        /// Parameterless form handed to the listener helper; it uses the stored properties.
        /// </summary>
        private void ShowPurchasePointBadge()
        {
            this.ShowPurchasePointBadge(this.oldProperties);
        }
        
        private void ShowPurchasePointBadge(PaymentDialogContentProperties properties)
        {
            // Without properties the badge is left as it is.
            if (properties == null)
            {
                return;
            }
            
            // No running purchase-point event, or an offer worth zero or fewer points, hides the
            // badge.
            if (PurchasePointEventService.GetCurrentPurchasePointEvent(FarmEventsType.PurchasePoints) == null)
            {
                this.pointBadgeObject.SetActive(false);
                return;
            }

            PaymentOffer currentOffer = properties.CurrentOffer;
            if (currentOffer.OfferType.purchasePoints <= 0)
            {
                this.pointBadgeObject.SetActive(false);
                return;
            }

            this.pointBadgeObject.SetActive(true);
            this.pointAmountTextfield.text = Localize.Text("value_nominal_add", Localize.Number(currentOffer.OfferType.purchasePoints, 0));
        }

        private void MakeBuyButtonInteractive()
        {
            this.buyButton.interactable = true;
        }
        
        private void OnTooltipExit()
        {
            // Both tooltip handlers do nothing until properties exist, because the tooltip text
            // needs the current offer.
            if (oldProperties == null)
            {
                return;
            }
            TooltipService.HideInfoBox(1);
        }

        private void OnTooltipEnter()
        {
            if (oldProperties == null)
            {
                return;
            }
            
            PaymentOffer offer = oldProperties.CurrentOffer;
            // Example: a bonusGoldPercent of 0.1 and a bonusGoldValue of 50 pass 10 and 50 to the
            // tooltip text.
            double percentageValueBonusToGold = offer.OfferType.bonusGoldPercent * kToPercentageValue;
            int bonusValueForGold = offer.OfferType.bonusGoldValue;

            string goldBonusText = Localize.Text("purchaseOffer_bonusPercentage", percentageValueBonusToGold, bonusValueForGold);
            TooltipService.ShowInfoBox(goldBonusText, tooltipButton.transform.position, TooltipService.TopRightInfoBoxOffset, 500);
        }

        private void ShowCoinAnimations()
        {
            // Stopping first completes any playing tweens, so the decorations are back at their
            // scene positions before those positions are read as targets below.
            this.StopCoinAnimations();
            
            this.decorationTweens = new Tween[this.floatingDecorations.Length];

            Vector3 startPosition = this.decorationInitialPosition.position;
            
            for (int i = 0; i < this.floatingDecorations.Length; i++)
            {
                GameObject decorationCoin = this.floatingDecorations[i];
                // Where the decoration sits now becomes the tween's target; it then jumps to the
                // shared start and glides back.
                Vector3 finalPosition = decorationCoin.transform.position;
                
                decorationCoin.transform.position = startPosition;

                // Random.Range for floats includes both bounds, so each coin takes between
                // minSecondsAnimation and maxSecondsAnimation seconds.
                float totalSeconds = UnityEngine.Random.Range(this.minSecondsAnimation, this.maxSecondsAnimation);
                this.decorationTweens[i] = decorationCoin.transform.DOMove(finalPosition, totalSeconds).SetEase(this.easeAnimation);
            }
        }

        private void StopCoinAnimations()
        {
            if (decorationTweens != null)
            {
	            foreach (Tween decorationTween in decorationTweens)
	            {
		            // Kill(true) completes a playing tween, snapping its coin to the end position;
		            // tweens that are not playing are left alone.
		            if (decorationTween.IsPlaying())
		            {
			            decorationTween.Kill(true);
		            }
	            }
	            
                this.decorationTweens = null;
            }
        }
        
        /// <summary>
        /// Hook up to Info Button
        /// </summary>
        private static void OnInfoButtonClicked()
        {
            // Opens a foreground confirmation dialog showing the growing gold help title and text,
            // with only the close button visible.
            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ConfirmationDialogIdentifier, 
                new ConfirmationDialogProperties()
                {
                    HeaderText = Localize.Text("growingGoldPOs_helpText_title"),
                    BodyText = Localize.Text("growingGoldPOs_helpText_desc"),
                    IsCloseButtonVisible = true,
                    IsConfirmButtonVisible = false,
                    BodyTextAlignment = TextAlignmentOptions.Left
                }, DialogPriority.Foreground));
        }

        #endregion
    }
}
