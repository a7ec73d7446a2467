/*
 * Holds the data for one row of the league overview scroller: league level, medal, background and
 * name, star count, lock and selection state, and three package ids. Package ids use 0 for a
 * package not offered and -1 for one already claimed. LeagueOverviewCellView maps these to
 * coming-soon, claimed or a live button.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    public class LeagueOverviewCellVO : AEnhancedScrollerCellVO<LeagueOverviewCellVO>
    {
        /// <summary>
        /// The view treats any id other than these two as a live package and shows its button.
        /// </summary>
        public const int kDisabledPackageId = 0;
        public const int kAlreadyClaimedPackageId = -1;
        
        public int LeagueLevel;
        public bool IsSelected;
        public string MedalAssetName;
        public string BackgroundAssetName;
        public string LeagueNameTextId;
        public int StarAmount;
        public int FreePackageId;
        public int GoldPackageId;
        public int PremiumOfferId;
        public bool IsLeagueLevelLocked;

        public override string MiniDebugInfo => $"LeagueLevel = {LeagueLevel}, LeagueNameTextId = {LeagueNameTextId}, IsSelected = {IsSelected}, StarAmount = {StarAmount}, IsLeagueLevelLocked = {IsLeagueLevelLocked}, FreePackageId = {FreePackageId}, GoldPackageId = {GoldPackageId}, PremiumOfferId = {PremiumOfferId}";

        /// <summary>
        /// Two rows count as the same entry when their league levels match, whatever their other
        /// fields hold.
        /// </summary>
        public override bool IsSameDataSet(LeagueOverviewCellVO otherVO)
        {
            return otherVO != null && LeagueLevel == otherVO.LeagueLevel;
        }

        /// <summary>
        /// Content comparison: two rows of the same level differ here when selection, stars, lock,
        /// medal, name or any package id differs.
        /// </summary>
        public override bool Equals(LeagueOverviewCellVO otherVO)
        {
            return otherVO != null &&
                   LeagueLevel == otherVO.LeagueLevel &&
                   IsSelected == otherVO.IsSelected &&
                   StarAmount == otherVO.StarAmount &&
                   FreePackageId == otherVO.FreePackageId &&
                   GoldPackageId == otherVO.GoldPackageId &&
                   PremiumOfferId == otherVO.PremiumOfferId &&
                   MedalAssetName == otherVO.MedalAssetName &&
                   LeagueNameTextId == otherVO.LeagueNameTextId &&
                   IsLeagueLevelLocked == otherVO.IsLeagueLevelLocked;
        }

        /// <summary>
        /// Copies field by field into this instance; otherVO must not be null, or the first read
        /// throws NullReferenceException.
        /// </summary>
        public override void Copy(LeagueOverviewCellVO otherVO)
        {
            LeagueLevel = otherVO.LeagueLevel;
            IsSelected = otherVO.IsSelected;
            MedalAssetName = otherVO.MedalAssetName;
            LeagueNameTextId = otherVO.LeagueNameTextId;
            StarAmount = otherVO.StarAmount;
            FreePackageId = otherVO.FreePackageId;
            GoldPackageId = otherVO.GoldPackageId;
            PremiumOfferId = otherVO.PremiumOfferId;
            IsLeagueLevelLocked = otherVO.IsLeagueLevelLocked;
        }
    }
}
