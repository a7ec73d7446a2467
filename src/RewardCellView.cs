using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Reward cell showing the reward's picture, description and tooltip in an attribute widget.
    /// </summary>
    public class RewardCellView : AEnhancedScrollerCellView<RewardVO>
    {
        [SerializeField] private AttributeWidget attributeWidget;

        protected override void ApplyDataEntry(RewardVO dataEntry, int index)
        {
            // Null entries hide the widget so recycled cells show nothing stale.
            bool shown = dataEntry != null && attributeWidget.Setup(dataEntry.PicName, dataEntry.Description, dataEntry.Material, dataEntry.TooltipText);
            attributeWidget.SetActive(shown);
        }
    }
}
