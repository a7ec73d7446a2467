/*
 * Scroller controller that binds offer reward cells to PaymentOfferRewardVO entries. It makes Init
 * public and adds no per-cell data.
 */
using System;

namespace PELSALIA.AoK
{
    [Serializable]
    public class PaymentOfferRewardScrollController : AEnhancedScrollerController<PaymentOfferRewardCellView, PaymentOfferRewardVO>
    {
        public void Init()
        {
            base.Init();
        }
        protected override void SetAdditionalDataToView(PaymentOfferRewardCellView cellView) {}
    }
}
