/*
 * Holds the display data for one nursery recipe cell in a scrolling list, with identity, equality
 * and copy overrides of its scroller base class.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class NurseryScrollerItemVO : AEnhancedScrollerCellVO<NurseryScrollerItemVO>
    {
        public int                RecipeId;
        public string             IconName;
        public ResourcesType      ResourceType;
        public string             PremiumType;
        public bool               IsSelected;
        public bool               IsLocked;
        public int                RequiredLevel;

        public NurseryScrollerItemVO() : base() 
        {
        }

        public override string MiniDebugInfo
        {
            get
            {
                return string.Format("Nursery item: {0} | {1}", RecipeId, IsSelected ? "Selected" : "Not selected");
            }
        }

        /// <summary>
        /// Identity check only: two items describe the same cell when their recipe ids match, even
        /// if selection or lock state differs.
        /// </summary>
        public override bool IsSameDataSet(NurseryScrollerItemVO otherVO)
        {
            return RecipeId == otherVO.RecipeId;
        }

        /// <summary>
        /// Compares every field, with strings compared by value, so any visible change such as
        /// selection makes two items unequal.
        /// </summary>
        public override bool Equals(NurseryScrollerItemVO otherVO)
        {
            return otherVO != null
                && RecipeId == otherVO.RecipeId
                && IsSelected == otherVO.IsSelected
                && IsLocked == otherVO.IsLocked
                && RequiredLevel == otherVO.RequiredLevel
                && ResourceType == otherVO.ResourceType
                && PremiumType == otherVO.PremiumType
                && IconName == otherVO.IconName
            ;
        }

        /// <summary>
        /// Overwrites every field from otherVO; a null argument throws because it is dereferenced
        /// directly.
        /// </summary>
        public override void Copy(NurseryScrollerItemVO otherVO)
        {
            RecipeId = otherVO.RecipeId;
            IconName = otherVO.IconName;
            ResourceType = otherVO.ResourceType;
            PremiumType = otherVO.PremiumType;
            IsSelected = otherVO.IsSelected;
            IsLocked = otherVO.IsLocked;
            RequiredLevel = otherVO.RequiredLevel;
        }
    }
}
