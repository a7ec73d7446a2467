/*
 * Carries the offer for PaymentMoreDialog and whether it opens in rewarding mode instead of buy
 * mode, both fixed at construction.
 */
using Core.Payment;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class PaymentMoreDialogProperties : IUIProperties
    {
        public PaymentOffer Offer { get; }
        public bool IsRewarding { get; }

        public PaymentMoreDialogProperties(PaymentOffer paymentOffer, bool isRewarding)
        {
            Offer = paymentOffer;
            IsRewarding = isRewarding;
        }
    }
}
