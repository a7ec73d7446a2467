/*
 * Data entry for one subscription stat row: icon name, description, and value as preformatted
 * text. It holds the comparisons and copy that the scroller base uses.
 */
namespace PELSALIA.AoK
{
    public class PaymentSubscriptionRewardVO : AEnhancedScrollerCellVO<PaymentSubscriptionRewardVO>
    {
        public string IconName;
        public string Description;
        public string Value;

        public override string MiniDebugInfo => IconName + " - " + Description + " - " + Value;
        
        public override bool IsSameDataSet(PaymentSubscriptionRewardVO otherVO)
        {
            // All three strings must match for two entries to count as the same data set.
            return otherVO.Value == this.Value && otherVO.IconName == this.IconName && otherVO.Description == this.Description;
        }

        public override bool Equals(PaymentSubscriptionRewardVO otherVO)
        {
            // Uses == on the two entries, not the field comparison above.
            return this == otherVO;
        }

        /// <summary>
        /// Copies only the three display fields.
        /// </summary>
        public override void Copy(PaymentSubscriptionRewardVO otherVO)
        {
            this.IconName = otherVO.IconName;
            this.Description = otherVO.Description;
            this.Value = otherVO.Value;
        }
    }
}
