/*
 * Carries the subscription content's inputs: the offer, its index and the callback run when the
 * show-me button is clicked. All three are set once in the constructor and are read-only
 * afterwards.
 */
using PELSALIA.AoK.Generated;
using System;

namespace PELSALIA.AoK
{
    public class PaymentDialogSubscriptionContentProperties : IUIProperties
    {
        private readonly int offerIndex;

        public PaymentDialogSubscriptionContentProperties(PaymentOffer currentOffer, int offerIndex, Action onShowMeClickedAction)
        {
            CurrentOffer = currentOffer;
            this.offerIndex = offerIndex;
            OnShowMeClickedAction = onShowMeClickedAction;
        }

        public PaymentOffer CurrentOffer { get; }

        public Action OnShowMeClickedAction { get; }
        
        public int OfferIndex
        {
            get { return this.offerIndex; }
        }
    }
}
