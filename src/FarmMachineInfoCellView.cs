/*
 * Fills one row of the farm machine level table. Widget 0 shows the level number, the following
 * widgets show the stat value texts, and any widgets left over are hidden.
 */
using Core.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class FarmMachineInfoCellView : AEnhancedScrollerCellView<FarmMachineInfoVO>
    {
        [SerializeField] private Image backgroundImage;
        [SerializeField] private DialogInfoWidget[] widgets;


        protected override void ApplyDataEntry(FarmMachineInfoVO dataEntry, int index)
        {
            int widgetIndex = 0;

            widgets[widgetIndex].SetText(Localize.Number(dataEntry.Level));
            widgetIndex++;

            if (dataEntry.LocalizedValueTexts.Length > 0)
            {
                // Value texts beyond the widget count are dropped; because the level already
                // uses widget 0, only the remaining widgets are available for value texts.
                int length = Mathf.Min(widgets.Length - 1, dataEntry.LocalizedValueTexts.Length);
                for (int i = 0; i < length; ++i)
                {
                    string localizedValueText = dataEntry.LocalizedValueTexts[i];
                    DialogInfoWidget widget = widgets[widgetIndex];
                    widget.SetText(localizedValueText);

                    widgetIndex++;
                }
            }

            // Only the widgets filled above are active, and each filled widget except the last
            // shows a divider. With a level and two values, widgetIndex is 3, so widgets 0 and 1
            // get dividers and widget 2 does not.
            for (int j = 0; j < widgets.Length; j++)
            {
                DialogInfoWidget widget = widgets[j];
                widget.SetActive(j < widgetIndex);
                widget.ShowDevider(j < widgetIndex - 1);
                widget.ShowHighlighter(dataEntry.IsHighlighted);
            }

            // Rows are striped: level 3 shows the background, level 4 does not, and a highlighted
            // row never does.
            backgroundImage.enabled = dataEntry.Level % 2 == 1 && !dataEntry.IsHighlighted;
        }
    }
}
