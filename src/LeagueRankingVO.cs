/*
 * Describes one row of a league ranking list, which can be a player row, a co-op row or a
 * headline, for display in a scroller cell. IsSameDataSet decides whether two rows fill the same
 * slot. Equals decides whether their shown content matches. Copy moves one row's values into
 * another.
 */
namespace PELSALIA.AoK
{
    public class LeagueRankingVO : AEnhancedScrollerCellVO<LeagueRankingVO>
    {
        public bool IsCoopRanking;
        public int Position;
        public long Id;
        public string ProfilePictureAssetName;
        public long Xp;
        public int Level;
        public string Name;
        public long Points;
        public bool IsItMe;
        public bool IsHeadline;
        public string TopLevelText;
        public int[] ResourcesIds;
        public int[] ResourcesAmounts;
        public int PromotionState;
        public bool IsDarken;

        public override string MiniDebugInfo => $"Position = {Position}, Name = {Name}, PlayerId/CoopId = {Id}, ProfilePicture = {ProfilePictureAssetName}, " +
                                                $"XP = {Xp}, Points = {Points}";
        
        public override bool IsSameDataSet(LeagueRankingVO otherVO)
        {
            // A headline and a normal row are never the same slot, whatever their positions.
            if (IsHeadline != otherVO.IsHeadline)
            {
                return false;
            }

            // Slot identity uses only position, darkening and the co-op flag. Name, points and ids
            // are left to Equals.
            return Position == otherVO.Position && IsDarken == otherVO.IsDarken && IsCoopRanking == otherVO.IsCoopRanking;
        }

        /// <summary>
        /// Level, TopLevelText, ResourcesIds, ResourcesAmounts and PromotionState are not compared,
        /// so rows that differ only in those count as equal.
        /// </summary>
        public override bool Equals(LeagueRankingVO otherVO)
        {
            return otherVO != null && Position == otherVO.Position && Id == otherVO.Id
                   && ProfilePictureAssetName == otherVO.ProfilePictureAssetName && Xp == otherVO.Xp
                   && Points == otherVO.Points && Name == otherVO.Name && IsItMe == otherVO.IsItMe
                   && IsHeadline == otherVO.IsHeadline && IsDarken == otherVO.IsDarken && IsCoopRanking == otherVO.IsCoopRanking;
        }

        /// <summary>
        /// Only the fields below are transferred. Level, TopLevelText, ResourcesIds,
        /// ResourcesAmounts and PromotionState keep the target's own values.
        /// </summary>
        public override void Copy(LeagueRankingVO otherVO)
        {
            Position = otherVO.Position;
            Id = otherVO.Id;
            ProfilePictureAssetName = otherVO.ProfilePictureAssetName;
            Xp = otherVO.Xp;
            Name = otherVO.Name;
            Points = otherVO.Points;
            IsItMe = otherVO.IsItMe;
            IsHeadline = otherVO.IsHeadline;
            IsDarken = otherVO.IsDarken;
            IsCoopRanking = otherVO.IsCoopRanking;
        }
    }
}
