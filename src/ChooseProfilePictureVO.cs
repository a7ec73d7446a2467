/*
 * Cell data for one profile picture in the scroller, identified by its picture id.
 */
namespace PELSALIA.AoK
{
    public class ChooseProfilePictureVO : AEnhancedScrollerCellVO<ChooseProfilePictureVO>
    {
        public int PictureId;
        public string PictureAssetName;
        public bool IsSelected;
        public bool IsLocked;

        public override string MiniDebugInfo
        {
            get { return PictureAssetName; }
        }

        /// <summary>
        /// Identity is the id alone, and this decides whether a click is treated as re-selecting
        /// the current item.
        /// </summary>
        public override bool IsSameDataSet(ChooseProfilePictureVO otherVO)
        {
            return otherVO.PictureId == PictureId;
        }

        /// <summary>
        /// Returns false for null, and compares id and asset name but not the selection or lock
        /// flags.
        /// </summary>
        public override bool Equals(ChooseProfilePictureVO otherVO)
        {
            return otherVO != null &&
                   otherVO.PictureId == PictureId && otherVO.PictureAssetName == PictureAssetName;
        }

        /// <summary>
        /// Copies only the id and asset name; IsSelected and IsLocked keep their current values.
        /// </summary>
        public override void Copy(ChooseProfilePictureVO otherVO)
        {
            PictureId = otherVO.PictureId;
            PictureAssetName = otherVO.PictureAssetName;
        }
    }
}
