using System;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Class that sets up the scroller to show the breeds
    /// </summary>
    [Serializable]
    public class ScrollListDialogScroller : AEnhancedScrollerController<ScrollListDialogScrollerCellView, ScrollListDialogScrollerVO>
    {
        /// <summary>
        /// This public Init hides the base member and only forwards to it.
        /// </summary>
        public void Init()
        {
            base.Init();
        }

        /// <summary>
        /// No extra per-cell data is needed beyond the row VO.
        /// </summary>
        protected override void SetAdditionalDataToView(ScrollListDialogScrollerCellView cellView)
        {
        }
    }
}
