/*
 * Holds one purchase offer: a characteristic id, an expiry timestamp, the group and offer
 * balancing types, and an optional store package. The setters are private, so values come only
 * from Create, and the package is null when omitted.
 */
using Core.Payment;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class PaymentOffer
    {
        public static PaymentOffer Create(uint characteristicId, float expirationTimestamp, purchaseOfferGroupType group, purchaseOfferType type, IGamePaymentPackage package = null)
        {
            return new PaymentOffer()
            {
                CharacteristicId = characteristicId,
                ExpirationTimestamp = expirationTimestamp,
                GroupType = group,
                OfferType = type,
                GamePaymentPackage = package
            };
        }

        public uint CharacteristicId { get; private set; } 
        
        /// <summary>
        /// Compared against TimeUtil.RealTimeSinceStartup to get the remaining time shown by
        /// PaymentMoreDialog.
        /// </summary>
        public float ExpirationTimestamp { get; private set; }
        
        public purchaseOfferGroupType GroupType { get; private set; }
        
        public purchaseOfferType OfferType { get; private set; }

        public IGamePaymentPackage GamePaymentPackage { get; private set; }
    }
}
