/*
 * Scroller controller that binds growth cell views to GoldGrowthCollectPackageVO entries. It makes
 * Init public and adds no per-cell data.
 */
using System;

namespace PELSALIA.AoK
{
    [Serializable]
    public class PaymentOfferGrowthScrollController : AEnhancedScrollerController<PaymentOfferGrowthCellView, GoldGrowthCollectPackageVO>
    {
        public void Init()
        {
            base.Init();
        }
        protected override void SetAdditionalDataToView(PaymentOfferGrowthCellView cellView) {}
    }
}
