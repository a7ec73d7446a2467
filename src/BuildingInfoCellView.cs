/*
 * Fills one table row from a BuildingInfoVO. It puts the level in its own widget, shows one widget
 * per value and hides the rest, and stripes the background by level.
 */
using System;
using Core.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class BuildingInfoCellView : AEnhancedScrollerCellView<BuildingInfoVO>
    {
        [SerializeField] private Image backgroundImage;
        [SerializeField] private DialogInfoWidget levelWidget;
        [SerializeField] private DialogInfoWidget[] widgets;
        
        protected override void ApplyDataEntry(BuildingInfoVO dataEntry, int index)
        {
            int length = widgets.Length;

            levelWidget.SetText(Localize.Number(dataEntry.Level, 0));
            
            // With 3 values and 5 widgets, widgets 0–2 are shown and 3–4 are hidden. Dividers
            // appear after widgets 0 and 1 only, so none trails the last value.
            for (int i = 0; i < length; i++)
            {
                DialogInfoWidget widget = widgets[i];
                
                if (i < dataEntry.Values.Count)
                {
                    widget.SetText(dataEntry.Values[i]);
                    widget.SetActive(true);
                    widget.ShowDevider(i < dataEntry.Values.Count - 1);
                }
                else
                {
                    widget.SetActive(false);
                }
            }

            // The background shows on odd levels only: level 3 shows it and level 4 does not. A
            // highlighted row never shows it, so the highlighter stands alone.
            backgroundImage.enabled = dataEntry.Level % 2 == 1 && !dataEntry.IsHighlighted;
            levelWidget.ShowHighlighter(dataEntry.IsHighlighted);
        }
    }
}
