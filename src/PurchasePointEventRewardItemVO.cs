namespace PELSALIA.AoK
{
    /// <summary>
    /// ViewObject for the <see cref="PurchasePointEventRewardItem"/>
    /// </summary>
    public class PurchasePointEventRewardItemVO : AEnhancedScrollerCellVO<PurchasePointEventRewardItemVO>
    {
        public override string MiniDebugInfo => null;

        public long CollectedPoints;

        public int NeededPoints;

        public RewardVO[] Rewards;

        public override bool IsSameDataSet(PurchasePointEventRewardItemVO otherVO)
        {
            //Only one threshold per time can be displayed
            return NeededPoints == otherVO.NeededPoints;
        }

        
        public override bool Equals(PurchasePointEventRewardItemVO otherVO)
        {
            //Only one threshold per time can be displayed
            return NeededPoints == otherVO.NeededPoints;
        }

        public override void Copy(PurchasePointEventRewardItemVO otherVO)
        {
            CollectedPoints = otherVO.CollectedPoints;
            NeededPoints = otherVO.NeededPoints;
            // The rewards array is shared with the source, not copied.
            Rewards = otherVO.Rewards;
        }
    }
}
