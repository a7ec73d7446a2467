/*
 * Drives one row of a scroller list, where each slot is a widget paired with a text field at the
 * same position in two serialized arrays. Awake gives every widget its slot number and subscribes
 * to its click and info events, and OnDestroy undoes both. ApplyDataEntry fills or hides one slot
 * per call. Click handlers map the slot number back to the entry held in oldDataSet and raise
 * ItemClicked with it.
 */
using System;
using Core.Localization;
using TMPro;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class BuildingCellView : AEnhancedScrollerCellView<BuildingVO>
    {
        [SerializeField] private SelectObjectWidget[] cellItems;
        [SerializeField] private TMP_Text[] maxAmountTexts;

        public Action<BuildingVO> ItemClicked;
    
        protected void Awake()
        {
            // The handlers below treat the int a widget reports as the index into cellItems,
            // oldDataSet and maxAmountTexts, so Setup must receive the slot position.
            for (int i = 0; i < cellItems.Length; i++)
            {
                cellItems[i].Setup(i);
                cellItems[i].ItemClicked += OnCellClicked;
                cellItems[i].InfoButtonEnter += OnInfoButtonPressed;
            }
        }

        protected void OnDestroy()
        {
            foreach (SelectObjectWidget cellItem in cellItems)
            {
                // Handlers are removed before the widget is destroyed so it keeps no reference to
                // this cell.
                cellItem.ItemClicked -= OnCellClicked;
                cellItem.InfoButtonEnter -= OnInfoButtonPressed;
                cellItem.Destroy();
            }
        }
    
        /// <summary>
        /// The index selects the slot, so cellItems and maxAmountTexts need at least as many
        /// elements as the row has slots.
        /// </summary>
        protected override void ApplyDataEntry(BuildingVO dataEntry, int index)
        {
            SelectObjectWidget item = cellItems[index];
            TMP_Text maxAmountText = maxAmountTexts[index];
            // A null entry leaves the slot empty and hidden, for example in a row that is only
            // partly filled.
            if (dataEntry == null)
            {
                item.SetActive(false);
                return;
            }

            item.SetActive(true);
            item.SetIcon(Configurations.FarmAssetConfiguration.GetBuildingPreviewSprite(dataEntry.Id, dataEntry.Level));
            item.SetShineActive(dataEntry.IsPremium);
            item.SetDefaultBackgroundSprite(dataEntry.IsBackgroundColorDefined 
                ? Configurations.FarmAssetConfiguration.GetResourceBackgroundSprite(dataEntry.BackgroundColorName) 
                : Configurations.FarmAssetConfiguration.GetResourceBackgroundSprite(string.Empty));
            item.SetBadgeIcon(dataEntry.BadgeName);
            // The badge decoration appears only when a badge name is present.
            item.SetBadgeDecorationActive(!string.IsNullOrEmpty(dataEntry.BadgeName));
            item.SetSelection(dataEntry.IsSelected);
            // With MinAmount 3 and MaxAmount 5 this shows "3/5". With MaxAmount 0 and MinAmount 3
            // it shows "3". With both at 0 the text is cleared.
            if (dataEntry.MaxAmount > 0)
            {
                maxAmountText.text = Localize.Number(dataEntry.MinAmount, 0) + "/" + Localize.Number(dataEntry.MaxAmount, 0);
            }
            else if (dataEntry.MinAmount > 0)
            {
                maxAmountText.text = Localize.Number(dataEntry.MinAmount, 0);
            }
            else
            {
                maxAmountText.text = string.Empty;
            }
        }

        private void OnCellClicked(int index)
        {
            ItemClicked?.Invoke(oldDataSet[index]);
        }
    
        private void OnInfoButtonPressed(int index)
        {
            BuildingVO itemVO = oldDataSet[index];
            SelectObjectWidget item = cellItems[index];
            // The tooltip text key is built from the badge name and anchored at the badge icon.
            TooltipService.ShowInfoBox((Localize.Text("tooltip_buildingBonus_" + itemVO.BadgeName)), item.BadgeIconPosition, TooltipService.TopRightInfoBoxOffset, 500); 
            ItemClicked.Dispatch(itemVO);
        }
    }
}
