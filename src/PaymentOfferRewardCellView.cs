/*
 * Cell view that draws one offer reward in its widget, with the value formatted to zero decimals,
 * or clears the widget for a null entry.
 */
using System;
using Core.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    [Serializable]
    public class PaymentOfferRewardCellView : AEnhancedScrollerCellView<PaymentOfferRewardVO>
    {
        [SerializeField] private RewardWidget rewardwiget;

        protected override void ApplyDataEntry(PaymentOfferRewardVO dataEntry, int index)
        {
            if (dataEntry == null)
            {
                rewardwiget.Clear();
                return;
            }
            
            rewardwiget.Setup(dataEntry.iconName, dataEntry.description, Localize.Number(dataEntry.value, 0));
        }
    }
}
