/*
 * Scroller controller and item type for the mystery chest odds list. The controller adds nothing
 * per view. The item compares and copies its picture id, asset name and percentage text.
 */
using System;

namespace PELSALIA.AoK
{
    [Serializable]
    public class MysteryChestOverviewScrollerController : 
        AEnhancedScrollerController<MysteryChestOverviewCellView, MysteryChestOverviewVO>
    {
        protected override void SetAdditionalDataToView(MysteryChestOverviewCellView cellView)
        {
        }
    }
    
    public class MysteryChestOverviewVO : AEnhancedScrollerCellVO<MysteryChestOverviewVO>
    {
        public int PictureId;
        public string PictureAssetName;
        public string AmountText;
        
        public override string MiniDebugInfo => PictureAssetName;

        /// <summary>
        /// Identity rests on the picture id alone, so the same picture with a new percentage counts
        /// as the same item with changed content. Equals, by contrast, compares all three fields.
        /// </summary>
        public override bool IsSameDataSet(MysteryChestOverviewVO otherVO)
        {
            return otherVO.PictureId == PictureId;
        }

        public override bool Equals(MysteryChestOverviewVO otherVO)
        {
            return otherVO != null &&
                   otherVO.PictureId == PictureId &&
                   otherVO.PictureAssetName == PictureAssetName && 
                   otherVO.AmountText == AmountText;
        }

        public override void Copy(MysteryChestOverviewVO otherVO)
        {
            PictureId = otherVO.PictureId;
            PictureAssetName = otherVO.PictureAssetName;
            AmountText = otherVO.AmountText;
        }
    }
}
