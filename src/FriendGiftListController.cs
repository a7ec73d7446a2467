/*
 * Scroll list controller that binds CoopPointsRecord entries to CoopHelpersCellView cells and adds
 * no extra per-cell data.
 */
using System;
using TMPro;
using UnityEngine;

#pragma warning disable 649

namespace PELSALIA.AoK
{
    [Serializable]
    public class FriendGiftListController : AEnhancedScrollerController<CoopHelpersCellView, CoopPointsRecord>
    {
        protected override void SetAdditionalDataToView(CoopHelpersCellView cellView)
        {
        }
    }
}
