using EnhancedUI.EnhancedScroller;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Data Model for the <see cref="EnhancedScroller"/> cell. It contains all the relevant data to be displayed.
    /// </summary>
    public class ScrollListDialogScrollerVO : AEnhancedScrollerCellVO<ScrollListDialogScrollerVO>
    {
        public string LeftIconName;
        public string LeftLocalizedText;
        public string LeftIconAmountText;

        public string RightIconName;
        public string RightLocalizedText;
        public string RightIconAmountText;
        
        /// <summary>
        /// Debug text names the left icon only.
        /// </summary>
        public override string MiniDebugInfo => $"ScrollItem [{LeftIconName}]";
        
        /// <summary>
        /// Use this to determine whether this class instance contains the same data as the class argument and does not need to be updated
        /// </summary>
        /// <param name="otherVO">
        /// The other class instance to compare against
        /// </param>
        /// <returns>
        /// Returns true if this class instance DOES NOT need to be updated
        /// </returns>
        public override bool IsSameDataSet(ScrollListDialogScrollerVO otherVO)
        {
            // Only the icon names decide whether a row counts as the same data set; text or amount
            // changes alone do not.
            return LeftIconName == otherVO.LeftIconName && RightIconName == otherVO.RightIconName;
        }
         
        /// <summary>
        /// Use this to determine whether the passed in class is exactly equal to this class instance
        /// </summary>
        /// <param name="otherVO">
        /// The class to compare with this class instance
        /// </param>
        /// <returns>
        /// Returns true if the passed in class is exactly equal to this class instance
        /// </returns>
        public override bool Equals(ScrollListDialogScrollerVO otherVO)
        {
            // Equality compares all six fields, with ordinal string equality and nulls treated as
            // equal to nulls.
            return otherVO != null       && LeftIconName == otherVO.LeftIconName && LeftLocalizedText == otherVO.LeftLocalizedText && LeftIconAmountText == otherVO.LeftIconAmountText && RightIconName == otherVO.RightIconName && RightLocalizedText == otherVO.RightLocalizedText && RightIconAmountText == otherVO.RightIconAmountText;
        }
         
        /// <summary>
        /// Use this to copy the values of the live data from the passed in class instance
        /// </summary>
        /// <param name="otherVO">
        /// The class instances to copy from
        /// </param>
        public override void Copy(ScrollListDialogScrollerVO otherVO)
        {
            // Copies field by field, so this instance takes the other's values while keeping its
            // own identity.
            LeftIconName = otherVO.LeftIconName;
            LeftLocalizedText = otherVO.LeftLocalizedText;
            LeftIconAmountText = otherVO.LeftIconAmountText;

            RightIconName = otherVO.RightIconName;
            RightLocalizedText = otherVO.RightLocalizedText;
            RightIconAmountText = otherVO.RightIconAmountText;
        }
    }
}
