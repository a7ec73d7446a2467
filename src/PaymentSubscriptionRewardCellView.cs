/*
 * Cell view for one subscription stat row. Value reaches the widget as text that is already
 * localized, so no number formatting happens here.
 */
using Core.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class PaymentSubscriptionRewardCellView : AEnhancedScrollerCellView<PaymentSubscriptionRewardVO>
    {
        [SerializeField] private RewardWidget rewardWidget;
        
        protected override void ApplyDataEntry(PaymentSubscriptionRewardVO dataEntry, int index)
        {
            // A null entry clears the widget and sets nothing else.
            if (dataEntry == null)
            {
                rewardWidget.Clear();
                return;
            }

            rewardWidget.Setup(dataEntry.IconName, dataEntry.Description, dataEntry.Value);
        }
    }
}
