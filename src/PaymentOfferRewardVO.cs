/*
 * Data entry for one offer reward row: icon name, description text and a numeric amount. It holds
 * the comparisons and copy that the scroller base uses.
 */
namespace PELSALIA.AoK
{
    public class PaymentOfferRewardVO : AEnhancedScrollerCellVO<PaymentOfferRewardVO>
    {
        public string iconName;
        public string description;
        public long value;

        public override string MiniDebugInfo => iconName + " - " + description + " - " + value;
        
        /// <summary>
        /// Compares all three fields by value, so two separate entries with the same content count
        /// as the same data.
        /// </summary>
        public override bool IsSameDataSet(PaymentOfferRewardVO otherVO)
        {
            return this.value == otherVO.value && this.iconName == otherVO.iconName && this.description == otherVO.description;
        }
        
        /// <summary>
        /// Uses == on the two entries, unlike the field-by-field check in IsSameDataSet.
        /// </summary>
        public override bool Equals(PaymentOfferRewardVO otherVO)
        {
            return this == otherVO;
        }

        /// <summary>
        /// Copies the three display fields into this instance. Nothing else is copied.
        /// </summary>
        public override void Copy(PaymentOfferRewardVO otherVO)
        {
            this.iconName = otherVO.iconName;
            this.description = otherVO.description;
            this.value = otherVO.value;
        }
    }
}
