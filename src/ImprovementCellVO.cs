/*
 * Holds the values one improvement cell shows. Identity, used by UpdateEntry to find the stored
 * entry, is the improvement id alone, while Equals compares every displayed field except the
 * sprites.
 */
namespace PELSALIA.AoK
{
    using UnityEngine;

    public class ImprovementCellVO : AEnhancedScrollerCellVO<ImprovementCellVO>
    {
        public int ImprovementId;
        public int CurrentLevel;
        public int MaxLevel;
        public string IconName;
        public string EffectIconName;
        public Sprite NormalBackgroundSprite;
        public Sprite CompletedBackgroundSprite;

        public bool IsSelected;

        public override string MiniDebugInfo => $"ImprovementId: {ImprovementId}, Level: {CurrentLevel}";

        /// <summary>
        /// Only the id decides identity, so two entries with different levels or selection still
        /// count as the same data set.
        /// </summary>
        public override bool IsSameDataSet(ImprovementCellVO otherVO)
        {
            return ImprovementId == otherVO.ImprovementId;
        }

        /// <summary>
        /// The background sprites are not compared, so entries that differ only in sprites count as
        /// equal.
        /// </summary>
        public override bool Equals(ImprovementCellVO otherVO)
        {
            return otherVO != null && ImprovementId == otherVO.ImprovementId 
                && IsSelected == otherVO.IsSelected 
                && CurrentLevel == otherVO.CurrentLevel 
                && MaxLevel == otherVO.MaxLevel
                && IconName == otherVO.IconName
                && EffectIconName == otherVO.EffectIconName;
        }

        /// <summary>
        /// Sprites are not copied, so an updated stored entry keeps the background sprites it was
        /// created with.
        /// </summary>
        public override void Copy(ImprovementCellVO otherVO)
        {
            CurrentLevel = otherVO.CurrentLevel;
            IsSelected = otherVO.IsSelected;
            ImprovementId = otherVO.ImprovementId;
            MaxLevel = otherVO.MaxLevel;
            IconName = otherVO.IconName;
            EffectIconName = otherVO.EffectIconName;
        }
    }
}
