/*
 * Adapts a row of the coop project list to its data. Each row holds several project widgets, and
 * the index passed to ApplyDataEntry selects which widget shows the entry. Clicks come back from a
 * widget as an index, are turned into the matching entry of the last applied data set, and are
 * passed on through ItemClicked.
 */
using Core.Localization;
using TMPro;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class CoopProjectCellView : AEnhancedScrollerCellView<CoopProjectData>
    {
        [SerializeField] private CoopProjectItemWidget[] cells;
        [SerializeField, LocalizedString] private string lockedString;

        public System.Action<CoopProjectData> ItemClicked;

        protected void OnDestroy()
        {
            // Unsubscribing here lets the widgets drop their references to this view before it
            // goes away.
            foreach (CoopProjectItemWidget cell in cells)
            {
                cell.ItemClicked -= OnItemClicked;
                cell.Clear();
            }
        }

        protected override void ApplyDataEntry(CoopProjectData dataEntry, int index)
        {
            // The entry index picks a widget slot directly, so it must be below cells.Length.
            CoopProjectItemWidget cell = cells[index];

            if (dataEntry == null)
            {
                cell.Clear();
            }
            else
            {
                cell.Setup(index, dataEntry.ProjectPictureName, dataEntry.SelectedDifficulty, dataEntry.PossibleDifficulty, dataEntry.IsRunning, dataEntry.IsLocked, Localize.Text(lockedString, dataEntry.RequiredCoopLevel));

                // Removing before adding keeps one subscription per widget, even when the same
                // widget is given data many times.
                cell.ItemClicked -= OnItemClicked;
                cell.ItemClicked += OnItemClicked;

                cell.SetSelection(dataEntry.IsSelected);
                cell.SetBoost(dataEntry.BoostMultiply);
            }
        }

        private void OnItemClicked(int index)
        {
            // Indexes outside the last applied data set are ignored rather than dispatched.
            if (oldDataSet == null || index >= oldDataSet.Length) { return; }
            ItemClicked.Dispatch(oldDataSet[index]);
        }
    }
}
