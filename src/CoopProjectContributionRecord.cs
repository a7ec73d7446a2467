/*
 * Holds one player's entry in the contribution list. A record counts as the same row when its
 * player name and index match, and it counts as equal only when its points and reward also match.
 * Sorting orders records by points, highest first.
 */
namespace PELSALIA.AoK
{
    public class CoopProjectContributionRecord : AEnhancedScrollerCellVO<CoopProjectContributionRecord>, System.IComparable<CoopProjectContributionRecord>
    {
        public int Index;
        public string Playername;
        public long Points;
        public int Reward;
     
        public override string MiniDebugInfo
        {
            get
            {
                return Playername + " - " + Points + " - " + Reward;
            }
        }

        public override bool IsSameDataSet(CoopProjectContributionRecord otherVO)
        {
            // Points and Reward are left out, so a changed score still counts as the same row and
            // can be updated in place.
            return Playername == otherVO.Playername && Index == otherVO.Index;
        }

        public override bool Equals(CoopProjectContributionRecord otherVO)
        {
            return Points == otherVO.Points && Reward == otherVO.Reward && Playername == otherVO.Playername && Index == otherVO.Index;
        }

        public override void Copy(CoopProjectContributionRecord otherVO)
        {
            Playername = otherVO.Playername;
            Points = otherVO.Points;
            Reward = otherVO.Reward;
            Index = otherVO.Index;
        }

        public int CompareTo(CoopProjectContributionRecord other)
        {
            // The difference is taken as other minus this. For example, this = 5 and other = 10
            // gives 5, so this record sorts after the higher one.
            return (int)(other.Points - Points);
        }
    }
}
