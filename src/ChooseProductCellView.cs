/*
 * Shows several products side by side in one scroller cell, with one SelectObjectWidget per slot.
 * Awake gives each widget its slot index and routes its clicks to OnCellClicked, and
 * ApplyDataEntry fills or hides a slot and enlarges the selected one. Clicks and selection changes
 * leave through three Action fields that the controller assigns; OnDestroy unhooks and destroys
 * the widgets.
 */
using System;
using UnityEngine;
using TMPro;

namespace PELSALIA.AoK
{
    public class ChooseProductCellView : AEnhancedScrollerCellView<ChooseProductCellData>
    {
        [SerializeField]
        private SelectObjectWidget[] cellItems;

        [SerializeField]
        private TextMeshProUGUI[] CellsTimerText;

        [SerializeField]
        private RectTransform[] itemsToScale;

        public Action<ChooseProductCellData, Vector3> ItemClicked;
        public Action<ChooseProductCellData, Transform> ItemSelected;
        public Action<ChooseProductCellData, Transform> ItemDeselected;

        protected void Awake()
        {
            // The index passed to Setup is the value each widget later reports back to
            // OnCellClicked.
            for (int i = 0; i < cellItems.Length; i++)
            {
                cellItems[i].Setup(i);
                cellItems[i].ItemClicked += OnCellClicked;
            }
        }

        protected void OnDestroy()
        {
            foreach (SelectObjectWidget cellItem in cellItems)
            {
                cellItem.ItemClicked -= OnCellClicked;
                cellItem.Destroy();
            }
        }

        protected override void ApplyDataEntry(ChooseProductCellData dataEntry, int index)
        {
            // index is the slot within this cell and also indexes itemsToScale, so both arrays
            // need at least as many entries as there are products per cell.
            SelectObjectWidget selectItem = cellItems[index];

            // A null entry is an empty slot, for example on a last page holding fewer products
            // than slots; it is hidden and its scale reset so a reused view does not keep an
            // enlarged item.
            if (dataEntry == null)
            {
                selectItem.SetActive(false);
                itemsToScale[index].localScale = new Vector3(1f, 1f, 1f);
            }
            else
            {
                int itemAmount = dataEntry.Amount;
                selectItem.SetActive(true);
                selectItem.SetSelection(dataEntry.IsSelected);

                selectItem.SetTitle(dataEntry.TitleText);
                selectItem.SetIcon(dataEntry.IconAssetName);

                // Both lock reasons look the same here; which one applies only matters when the
                // locked item is clicked.
                selectItem.IsLocked(dataEntry.LockStatus != ChooseProductCellData.LockReason.Unlocked);
                selectItem.SetAmount(itemAmount);

                // The timer text array may be shorter than the slot array; slots beyond its length
                // show no production time.
                if (CellsTimerText.Length > index)
                {
                    CellsTimerText[index].text = dataEntry.LocalizedProductionTime;
                }

                // The selected item is scaled to 1.2 and reported with its transform so the
                // controller can attach the highlight there; every other refresh of a filled slot
                // reports a deselection.
                if (dataEntry.IsSelected)
                {
                    itemsToScale[index].localScale = new Vector3(1.2f, 1.2f, 1.2f);
                    ItemSelected?.Invoke(dataEntry, itemsToScale[index]);
                }
                else
                {
                    itemsToScale[index].localScale = new Vector3(1f, 1f, 1f);
                    ItemDeselected?.Invoke(dataEntry, itemsToScale[index]);
                }
            }
        }

        /// <summary>
        /// Looks up the entry currently shown in the clicked slot and passes it along with the
        /// widget's tooltip position.
        /// </summary>
        private void OnCellClicked(int index)
        {
            ItemClicked?.Invoke(oldDataSet[index], cellItems[index].GetTooltipPosition());
        }
    }
}
