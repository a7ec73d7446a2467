/*
 * Scroller controller that binds subscription reward cells to PaymentSubscriptionRewardVO entries
 * with no per-cell extra data. The subscription dialog calls its Init, SetData and ClearData.
 */
using Core.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using Random = UnityEngine.Random;

namespace PELSALIA.AoK
{
    [System.Serializable]
    public class PaymentSubscriptionRewardScrollerController : AEnhancedScrollerController<PaymentSubscriptionRewardCellView, PaymentSubscriptionRewardVO>
    {
        protected override void SetAdditionalDataToView(PaymentSubscriptionRewardCellView cellView) {}
    }
}
