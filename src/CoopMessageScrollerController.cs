/*
 * Binds coop message cell views to their value objects, adding no extra view data.
 */
namespace PELSALIA.AoK
{
    using System;

    [Serializable]
    public class CoopMessageScrollerController : AEnhancedScrollerController<CoopMessageCellView, CoopMessageCellVO>
    {
        protected override void SetAdditionalDataToView(CoopMessageCellView cellView)
        {
        }
    }
}
