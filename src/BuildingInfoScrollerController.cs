/*
 * Scroller for building info rows; its cell views receive nothing beyond the row data.
 */
using System;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Serializable]
    public class BuildingInfoScrollerController : AEnhancedScrollerController<BuildingInfoCellView, BuildingInfoVO>
    {
        protected override void SetAdditionalDataToView(BuildingInfoCellView cellView)
        {
        }
    }
}
