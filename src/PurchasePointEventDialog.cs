/*
 * Shows one purchase point event: a countdown, a scroller with one row per point threshold and its
 * rewards, and a text chosen by whether every threshold is reached. PropertiesUpdated turns the
 * event's level data into row view objects, using the point reward set whose id matches the
 * event's PointRewardId. Service events and the once-per-second update are subscribed only between
 * DialogShow and DialogHide. Point updates rebuild the rows through PropertiesUpdated, and the end
 * of the event closes the dialog.
 */
using PELSALIA.AoK.Generated.Balancing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Core.Localization;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Dialog for the Purchase Point Event
    /// </summary>
    public class PurchasePointEventDialog : ADialogView<PurchasePointEventDialogProperties>, IUpdate
    {
        [SerializeField] private PurchasePointEventRewardScrollerController scrollerController;
        
        [SerializeField] private Button showMeButton;

        [SerializeField] private TMP_Text eventTimerTextfield;

        [SerializeField] private TMP_Text eventDescriptionTextfield;

        [SerializeField, LocalizedString] private string bonusAvailableTextId;

        [SerializeField, LocalizedString] private string allThresholdsReachedTextId;

        private PurchasePointEventRewardItemVO[] currentScrollerData;

        private PurchasePointEventData currentPurchasePointEvent;

        protected override void DialogLoad()
        {
            scrollerController.Init();
            // The listener added here is removed again in DialogUnload, which keeps the two calls
            // balanced across load cycles.
            showMeButton.onClick.AddListener(OnShowMeClicked);
        }

        protected override void DialogUnload()
        {
            showMeButton.onClick.RemoveListener(OnShowMeClicked);
        }

        protected override void DialogShow()
        {
            // Each subscription here has a matching removal in DialogHide, so a hidden dialog
            // neither ticks nor reacts to service events.
            TimeService.AddUpdateCall(this, UpdateIntervall.EverySecond);
            PurchasePointEventService.PurchasePointEventUpdated += OnPurchasePointEventUpdated;
            PurchasePointEventService.AllPurchasePointEventsUpdated += OnAllPurchasePointEventsUpdated;
            PurchasePointEventService.PurchasePointEventEnd += OnPurchasePointEventEnded;
        }

        protected override void DialogHide()
        {
            TimeService.RemoveUpdateCall(this, UpdateIntervall.EverySecond);
            PurchasePointEventService.PurchasePointEventUpdated -= OnPurchasePointEventUpdated;
            PurchasePointEventService.AllPurchasePointEventsUpdated -= OnAllPurchasePointEventsUpdated;
            PurchasePointEventService.PurchasePointEventEnd -= OnPurchasePointEventEnded;
        }

        protected override void PropertiesUpdated(PurchasePointEventDialogProperties newProperties)
        {
            // Cleared first so that, when no matching reward set is found, the scroller gets null
            // rather than the rows of an earlier event.
            currentScrollerData = null;
            // Starts true and turns false as soon as any threshold is above the current points.
            // For example, 250 points against thresholds of 100, 200 and 300 gives false because
            // of the 300 threshold.
            var bonusAvailable = true;

            //We need all data for the dialog
            currentPurchasePointEvent = newProperties.PurchasePointEventData;
            // Sets the countdown text at once instead of waiting for the next one-second tick.
            UpdateCall();

            if (currentPurchasePointEvent?.Level != null)
            {
                var level = currentPurchasePointEvent.Level;

                // Get the right points Reward Type 
                pointRewardsType pointRewardType = null;
                // Only the first set with a matching id is used.
                for (var i = 0; i < level.pointRewards.Length; i++)
                {
                    var pointRewards = level.pointRewards[i];
                    if (pointRewards.pointRewardId == currentPurchasePointEvent.PointRewardId)
                    {
                        pointRewardType = pointRewards;
                        break;
                    }
                }

                if (pointRewardType != null)
                {
                    var scrollerDataList = new System.Collections.Generic.List<PurchasePointEventRewardItemVO>(pointRewardType.pointReward.Length);
                    for (var i = 0; i < pointRewardType.pointReward.Length; i++)
                    {
                        var rewardData = pointRewardType.pointReward[i];
                        // Every row gets the same collected points and compares them with its own
                        // threshold.
                        scrollerDataList.Add(new PurchasePointEventRewardItemVO
                        {
                            CollectedPoints = currentPurchasePointEvent.Points,
                            NeededPoints = rewardData.requiredThreshold,
                            Rewards = CreateRewards(rewardData)
                        });

                        if (currentPurchasePointEvent.Points < rewardData.requiredThreshold)
                        {
                            bonusAvailable = false;
                        }
                    }

                    currentScrollerData = scrollerDataList.ToArray();
                }
            }

            // A true flag shows the text for allThresholdsReachedTextId; a false flag shows the
            // text for bonusAvailableTextId.
            scrollerController.SetData(currentScrollerData);

            //Set text to info
            eventDescriptionTextfield.text = bonusAvailable
                                                 ? Localize.Text(allThresholdsReachedTextId)
                                                 : Localize.Text(bonusAvailableTextId);
        }

        /// <summary>
        /// Builds one RewardVO per resource reward. The picture name comes from the resource id,
        /// the description is the formatted amount, and the tooltip is the localized description
        /// from the resource's balancing entry.
        /// </summary>
        private static RewardVO[] CreateRewards(pointRewardType pointRewardType)
        {
            var rewardVOList = new System.Collections.Generic.List<RewardVO>(pointRewardType.resourceReward.Length);

            foreach (var rewardData in pointRewardType.resourceReward)
            {
                var resourceData = BalancingDataService.GetBalancingData<resourceType>(rewardData.resourceId);

                rewardVOList.Add(new RewardVO
                {
                    PicName = FarmAssetConfiguration.GetResourceNameFromId(rewardData.resourceId),
                    Description = Localize.Number(rewardData.amount),
                    TooltipText = Localize.Text(resourceData.descLocakey)
                });
            }

            return rewardVOList.ToArray();
        }

        /// <summary>
        /// TimeService calls this every second while the dialog is shown, and PropertiesUpdated
        /// calls it once directly.
        /// </summary>
        public void UpdateCall()
        {
            eventTimerTextfield.text = Localize.Duration(currentPurchasePointEvent.RemainingRunningTime.RemainingTime, FarmFormatterDurationType.LongTimeExact);
        }

        private void OnShowMeClicked()
        {
            // The dialog closes before the payment dialog opens in the foreground.
            CloseDialog();
            FarmPaymentService.OpenPaymentDialog(ShopClickSource.HudOffer, false, DialogPriority.Foreground);
        }

        private void OnPurchasePointEventUpdated(PurchasePointEventData eventData)
        {
            PropertiesUpdated(new PurchasePointEventDialogProperties(eventData));
        }

        private void OnAllPurchasePointEventsUpdated()
        {
            // If no purchase points event is current, the dialog keeps showing its previous data.
            var currrentPurchaePointEvent = PurchasePointEventService.GetCurrentPurchasePointEvent(FarmEventsType.PurchasePoints);
            if (currrentPurchaePointEvent != null)
            {
                PropertiesUpdated(new PurchasePointEventDialogProperties(currrentPurchaePointEvent));
            }
        }

        //Event not shown in dialog, close
        private void OnPurchasePointEventEnded(PurchasePointEventData eventData)
        {
            CloseDialog();
        }
    }
}
