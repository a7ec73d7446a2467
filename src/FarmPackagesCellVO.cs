/*
 * Carries the display data for one farm package cell in a scroller: reward resource and building,
 * purchase counts and limit, texts, icons, lock state, random rewards and styling. The scroller
 * identifies a cell by PackageId, compares all stored fields to decide whether it changed, and
 * copies them into a reused instance.
 */
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    public class FarmPackagesCellVO : AEnhancedScrollerCellVO<FarmPackagesCellVO>
    {
        public int PackageId;
        public int ResourceRewardAmount;
        public int ResourceRewardId;
        public int BuildingRewardAmount;
        public int BuildingRewardId;
        public long PurchasedAmount;
        public int PurchaseLimit;
        public string TitleText;
        /// <summary>
        /// Has no access modifier, so it is private; in this class it is read only by Equals and
        /// Copy.
        /// </summary>
        shownStat2Type[] BonusStats;
        public bool IsInstantGranted;
        public bool IsSelected;
        public string IconResource;
        public string PackageTypeIcon;
        public string lockText;
        public randomPoolRewardType[] RandomPoolReward;
        /// <summary>
        /// A non-empty lock text is what marks the package as locked.
        /// </summary>
        public bool IsLocked => !string.IsNullOrEmpty(lockText);
        /// <summary>
        /// True only for a non-null, non-empty random reward array.
        /// </summary>
        public bool HasRandomRewards => RandomPoolReward != null && RandomPoolReward.Length > 0;
        public override string MiniDebugInfo => ResourceRewardAmount.ToString();
        public string BackgroundColorName { get; set; }
        public bool IsBackgroundColorDefined { get; set; }
        public string BadgeName { get; set; }

        /// <summary>
        /// Identity is the package id alone, so an updated package with the same id is treated as
        /// the same entry.
        /// </summary>
        public override bool IsSameDataSet(FarmPackagesCellVO otherVO)
        {
            return PackageId == otherVO.PackageId;
        }


        /// <summary>
        /// Strings compare by value, but BonusStats and RandomPoolReward compare by reference, so
        /// new arrays with equal content count as a change. IsLocked and HasRandomRewards are
        /// derived and follow from the compared fields.
        /// </summary>
        public override bool Equals(FarmPackagesCellVO otherVO)
        {
            return otherVO != null && PackageId == otherVO.PackageId
                                   && ResourceRewardAmount == otherVO.ResourceRewardAmount
                                   && ResourceRewardId == otherVO.ResourceRewardId
                                   && BuildingRewardAmount == otherVO.BuildingRewardAmount
                                   && BuildingRewardId == otherVO.BuildingRewardId
                                   && PurchasedAmount == otherVO.PurchasedAmount
                                   && PurchaseLimit == otherVO.PurchaseLimit
                                   && BonusStats == otherVO.BonusStats
                                   && IsInstantGranted == otherVO.IsInstantGranted
                                   && TitleText == otherVO.TitleText
                                   && IsSelected == otherVO.IsSelected
                                   && lockText == otherVO.lockText
                                   && IconResource == otherVO.IconResource
                                   && PackageTypeIcon == otherVO.PackageTypeIcon
                                   && RandomPoolReward == otherVO.RandomPoolReward
                                   && BackgroundColorName == otherVO.BackgroundColorName
                                   && IsBackgroundColorDefined == otherVO.IsBackgroundColorDefined
                                   && BadgeName == otherVO.BadgeName;
        }


            /// <summary>
            /// Reference fields are copied as references, so both instances share the BonusStats
            /// and RandomPoolReward arrays afterwards. The copied fields match those compared in
            /// Equals.
            /// </summary>
            public override void Copy(FarmPackagesCellVO otherVO)
            {
                PackageId = otherVO.PackageId;
                ResourceRewardAmount = otherVO.ResourceRewardAmount;
                ResourceRewardId = otherVO.ResourceRewardId;
                BuildingRewardAmount = otherVO.BuildingRewardAmount;
                BuildingRewardId = otherVO.BuildingRewardId;
                PurchasedAmount = otherVO.PurchasedAmount;
                PurchaseLimit = otherVO.PurchaseLimit;
                BonusStats = otherVO.BonusStats;
                IsInstantGranted = otherVO.IsInstantGranted;
                TitleText = otherVO.TitleText;
                IsSelected = otherVO.IsSelected;
                lockText = otherVO.lockText;
                RandomPoolReward = otherVO.RandomPoolReward;
                IconResource = otherVO.IconResource;
                PackageTypeIcon = otherVO.PackageTypeIcon;
                BackgroundColorName = otherVO.BackgroundColorName;
                IsBackgroundColorDefined = otherVO.IsBackgroundColorDefined;
                BadgeName = otherVO.BadgeName;
            }
    }
}
