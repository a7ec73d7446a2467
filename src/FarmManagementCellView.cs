/*
 * Shows a row of selectable resource slots for farm management. Each slot widget is given its
 * position at Awake. A click on slot i is reported through ItemClicked with the entry at position
 * i of the cell's current data set.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PELSALIA.AoK
{
    public class FarmManagementCellView : AEnhancedScrollerCellView<FarmManagementGoodVO>
    {
        public Action<FarmManagementGoodVO> ItemClicked;

        [SerializeField] private SelectObjectWidget[] selectItems;

        protected void Awake()
        {
            for (int i = 0; i < selectItems.Length; i++)
            {
                selectItems[i].Setup(i);
                selectItems[i].ItemClicked += OnCellClicked;
            }
        }


        protected void OnDestroy()
        {
            foreach (SelectObjectWidget selectItem in selectItems)
            {
                selectItem.ItemClicked -= OnCellClicked;
            }
        }


        /// <summary>
        /// The index picks the slot widget, so each call fills one slot, and a null entry hides
        /// that slot.
        /// </summary>
        protected override void ApplyDataEntry(FarmManagementGoodVO dataEntry, int index)
        {
            SelectObjectWidget item = selectItems[index];

            if (dataEntry == null)
            {
                item.SetActive(false);
            }
            else
            {
                item.SetActive(true);
                item.SetIcon(FarmAssetConfiguration.GetResourceNameFromId((int)dataEntry.ResourceType));
                long value = PlayerInventoryService.GetValue(dataEntry.ResourceType);
                item.SetAmount(value);
                // Entries with a PremiumType get the shine effect and the matching background
                // sprite.
                item.SetShineActive(!string.IsNullOrEmpty(dataEntry.PremiumType));
                item.SetDefaultBackgroundSprite(
                    Configurations.FarmAssetConfiguration.GetResourceBackgroundSprite(dataEntry.PremiumType));
                item.SetSelection(dataEntry.IsSelected);
            }
        }


        private void OnCellClicked(int index)
        {
            // With no subscriber, clicks are ignored.
            if (ItemClicked == null)
                return;

            ItemClicked(oldDataSet[index]);
        }
    }
}
