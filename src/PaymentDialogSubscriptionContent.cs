/*
 * Presents a subscription offer. PropertiesUpdated clears the reward scroller and sets the title.
 * When the offer's CharacteristicId appears in the comma-separated subscriptionIds constant, it
 * lists the stats of the matching subscription's current stage and sends a tracking event. Show
 * replays a fly-in of the decoration objects when the animation setting is on. Button listeners
 * are added in Load and removed in Unload, so they stay attached across show and hide.
 */
using DG.Tweening;
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using Core.Localization;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class PaymentDialogSubscriptionContent : ADialogContent<PaymentDialogSubscriptionContentProperties>
    {
        [SerializeField]
        private TMP_Text titleTextField;

        [SerializeField]
        private TMP_Text benefitsTextField;

        [SerializeField]
        private Button showMeButton;

        [SerializeField]
        private Button infoButton;

        [SerializeField]
        private PaymentSubscriptionRewardScrollerController scrollerController;

        [Header("Decorations")]

        [SerializeField]
        private GameObject[] floatingDecorations;

        [SerializeField]
        private Transform decorationInitialPosition;

        [SerializeField]
        private float minSecondsAnimation = .4f;

        [SerializeField]
        private float maxSecondsAnimation = .9f;

        [SerializeField]
        private Ease easeAnimation = Ease.OutSine;

        /// <summary>
        /// Tweens from the last fly-in, kept so the next Show can finish them before starting
        /// again.
        /// </summary>
        private Tween[] decorationTweens;

        public override void Load()
        {
            showMeButton.onClick.AddListener(OnShowMeButtonClicked);
            infoButton.onClick.AddListener(OnInfoButtonClicked);

            scrollerController.Init();
        }

        public override void Show()
        {
            if (SettingsService.GetSetting(GameSettings.SettingsAnimations))
            {
                ShowAppleAnimations();
            }
        }

        public override void Hide() { }

        public override void Unload()
        {
            showMeButton.onClick.RemoveListener(OnShowMeButtonClicked);
            infoButton.onClick.RemoveListener(OnInfoButtonClicked);
        }

        protected override void PropertiesUpdated(PaymentDialogSubscriptionContentProperties newProperties)
        {
            // Cleared first so an offer that fails the checks below shows no rewards left from the
            // previous offer.
            scrollerController.ClearData();

            titleTextField.text = Localize.Text(newProperties.CurrentOffer.GroupType.locaKeyTitle);

            List<string> subscriptionIds = new List<string>(BalancingDataService.Constants.subscriptionIds.Split(','));

            // The match is by text: CharacteristicId is converted to a string and compared with
            // each entry of the split list.
            if (subscriptionIds.Contains(newProperties.CurrentOffer.CharacteristicId.ToString()))
            {
                subscriptionType[] subscriptionData = BalancingDataService.GetBalancingData<subscriptionType>();
                bool freeTrial = false;

                for (int i = 0; i < subscriptionData.Length; ++i)
                {
                    subscriptionType subscriptionType = subscriptionData[i];
                    // Only the first subscription whose shopPackageIdPart equals the offer's is
                    // used; the loop stops there.
                    if (subscriptionType.shopPackageIdPart == newProperties.CurrentOffer.OfferType.shopPackageIdPart)
                    {
                        DisplaySubscriptionRewards(subscriptionType);
                        
                        freeTrial = SubscriptionsService.HasFreeTrial(subscriptionType.id);
                        break;
                    }
                }

                if (SubscriptionsService.CanBuySubscription())
                {
                    // A free trial adds "_freeTrial" to the tracked id, so "#name" becomes
                    // "#name_freeTrial".
                    string extraInfo = freeTrial ? "_freeTrial" : String.Empty;
                    Tracking.SendShopFunnel(ShopStep.loaded_game_package, String.Format("#{0}", newProperties.CurrentOffer.OfferType.nameId + extraInfo));
                }
            }
            else
            {
                GGLog.LogWarning("Tried to open the subscriptions dialog with an offer that isn't a subscription! CharacteristicId: " + newProperties.CurrentOffer.CharacteristicId, LogMessageType.Payment);
            }
        }

        private void DisplaySubscriptionRewards(subscriptionType subscriptionType)
        {
            // The stage number from SubscriptionsService counts from 1, so stage 1 reads index 0.
            subscriptionStageType subscriptionStageType = subscriptionType.subscriptionStage[SubscriptionsService.GetCurrentSubscriptionStage() - 1];
            List<PaymentSubscriptionRewardVO> paymentSubscriptionRewardVOs = new List<PaymentSubscriptionRewardVO>(subscriptionStageType.subscriptionStat.Length);
            for (int i = 0; i < subscriptionStageType.subscriptionStat.Length; ++i)
            {
                subscriptionStatType subscriptionStatType = subscriptionStageType.subscriptionStat[i];
                // Each stat becomes one row, and every row is built with WasUpdated set to true.
                paymentSubscriptionRewardVOs.Add(new PaymentSubscriptionRewardVO()
                {
                    Value = ValueTypeTypes.GetLocalizedText(subscriptionStatType.valueType, subscriptionStatType.bonusValue, subscriptionStatType.bonusValue > 0),
                    Description = Localize.Text(subscriptionStatType.locaKey),
                    IconName = subscriptionStatType.icon,
                    WasUpdated = true
                });
            }

            scrollerController.SetData(paymentSubscriptionRewardVOs, -1);
        }

        private void ShowAppleAnimations()
        {
            // Old tweens are finished first because Kill(true) completes them. That puts each
            // decoration back at its placed position before the position is read again as the
            // target; otherwise a mid-flight position would become the new end point.
            StopAppleAnimations();

            decorationTweens = new Tween[floatingDecorations.Length];
            Vector3 startPosition = decorationInitialPosition.position;
            // Each decoration's placed position is its target. It is moved to the shared start
            // point and tweened back over a random duration between minSecondsAnimation and
            // maxSecondsAnimation.
            for (int i = 0; i < floatingDecorations.Length; i++)
            {
                GameObject decoration = floatingDecorations[i];
                Vector3 endPosition = decoration.transform.position;
                decoration.transform.position = startPosition;
                float time = UnityEngine.Random.Range(minSecondsAnimation, maxSecondsAnimation);
                decorationTweens[i] = decoration.transform.DOMove(endPosition, time).SetEase(easeAnimation);
            }
        }

        private void StopAppleAnimations()
        {
            // Null before the first Show.
            if (decorationTweens != null)
            { 
                foreach (var tween in decorationTweens)
                {
                    if (tween.IsPlaying())
                    {
                        tween.Kill(true);
                    }
                }

                decorationTweens = null;
            }
        }

        private void OnShowMeButtonClicked()
        {
            // Forwards to the callback supplied in the properties.
            oldProperties.OnShowMeClickedAction.Dispatch();
        }

        /// <summary>
        /// Opens a foreground confirmation dialog with left-aligned body text and no confirm
        /// button; it uses no instance state.
        /// </summary>
        private static void OnInfoButtonClicked()
        {
            var properties = new ConfirmationDialogProperties()
            {
                BodyTextAlignment = TextAlignmentOptions.MidlineLeft,
                IsConfirmButtonVisible = false
            };

            UIService.OpenDialog(new OpenDialogVO(ScreenIdentifierType.ConfirmationDialogIdentifier, properties, DialogPriority.Foreground));
        }
    }
}
