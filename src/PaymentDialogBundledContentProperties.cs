/*
 * Immutable wrapper that hands the array of bundled offers to the bundled payment dialog content.
 */
namespace PELSALIA.AoK
{
    public class PaymentDialogBundledContentProperties : IUIProperties
    {
        public PaymentDialogBundledContentProperties(PaymentOffer[] bundledOffers)
        {
            this.BundledOffers = bundledOffers;
        }

        public PaymentOffer[] BundledOffers { get; }
    }
}
