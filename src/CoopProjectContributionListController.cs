/*
 * Shows contribution records in a scroller, and passes no extra data to its cell views.
 */
using UnityEngine;
namespace PELSALIA.AoK
{
    [System.Serializable]
    public class CoopProjectContributionListController : AEnhancedScrollerController<CoopProjectContributiinCellView, CoopProjectContributionRecord>
    {
        protected override void SetAdditionalDataToView(CoopProjectContributiinCellView cellView)
        {
        }
    }
}
