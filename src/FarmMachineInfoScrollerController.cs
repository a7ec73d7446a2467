/*
 * Scroller for the farm machine stage rows; it passes each cell nothing beyond its data entry.
 */
namespace PELSALIA.AoK
{
    [System.Serializable]
    public class FarmMachineInfoScrollerController : AEnhancedScrollerController<FarmMachineInfoCellView, FarmMachineInfoVO>
    {
        protected override void SetAdditionalDataToView(FarmMachineInfoCellView cellView)
        {
        }
    }
}
