/*
 * Holds the data for one scroller row that lists a building level's values. Rows belong to the
 * same data set when their levels match. Equals also requires the same Values list instance and
 * the same highlight flag, and Copy shares that list instead of cloning it.
 */
using System.Collections.Generic;

namespace PELSALIA.AoK
{
    public class BuildingInfoVO : AEnhancedScrollerCellVO<BuildingInfoVO>
    {
        public List<string> Values;
        public int Level;
        public bool IsHighlighted;

        public override string MiniDebugInfo => this.Level.ToString();

        public override bool IsSameDataSet(BuildingInfoVO otherVO)
        {
            return this.Level == otherVO.Level;
        }

        public override bool Equals(BuildingInfoVO otherVO)
        {
            return otherVO != null &&  otherVO.Level == this.Level && otherVO.Values == this.Values && otherVO.IsHighlighted == this.IsHighlighted;
        }

        public override void Copy(BuildingInfoVO otherVO)
        {
            this.Level = otherVO.Level;
            this.Values = otherVO.Values;
            this.IsHighlighted = otherVO.IsHighlighted;
        }
    }
}
