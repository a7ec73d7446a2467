using System;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Scroller to show the possible rewards for passing certain thresholds of the Purchase Point Offer
    /// </summary>
    [Serializable]
    public class PurchasePointEventRewardScrollerController : AEnhancedScrollerController<PurchasePointEventRewardItem, PurchasePointEventRewardItemVO>
    {
        /// <summary>
        /// The cells need no extra data beyond their view object.
        /// </summary>
        protected override void SetAdditionalDataToView(PurchasePointEventRewardItem cellView)
        {
        }
    }
}
