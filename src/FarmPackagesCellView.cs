/*
 * Drives one scroller cell that holds a row of selectable widgets, each showing one package entry.
 * Awake gives every widget its position in selectItems, and that position is also the index into
 * the cell's data set. ApplyDataEntry fills or hides the widget at a given index. A click looks up
 * the entry at that same index in oldDataSet and either shows the lock tooltip or forwards the
 * entry through ItemClicked, which the scroller controller assigns to each cell.
 */
using System;
using Core.Localization;
using TMPro;
using UnityEngine;

namespace PELSALIA.AoK
{
	public class FarmPackagesCellView : AEnhancedScrollerCellView<FarmPackagesCellVO>
	{
		[SerializeField]
		private SelectObjectWidget[] selectItems;

		// Events
		public Action<FarmPackagesCellVO> ItemClicked;

		protected void Awake()
		{
			for (int i = 0; i < selectItems.Length; ++i)
			{
				var selectObjectWidget = selectItems[i];
				// The widget reports this index back to OnCellClicked and OnInfoButtonClicked,
				// which use it for both selectItems and oldDataSet, so widget order must match
				// data order.
				selectObjectWidget.Setup(i);
				selectObjectWidget.ItemClicked += OnCellClicked;
				selectObjectWidget.InfoButtonEnter += OnInfoButtonClicked;
			}
		}

		protected void OnDestroy()
		{
			for (int i = 0; i < selectItems.Length; ++i)
			{
				var selectObjectWidget = selectItems[i];
				selectObjectWidget.ItemClicked = null;
				selectObjectWidget.InfoButtonEnter -= OnInfoButtonClicked;
			}
		}

		protected override void ApplyDataEntry(FarmPackagesCellVO dataEntry, int index)
		{
			var selectObjectWidget = selectItems[index];
			// A null entry leaves this slot hidden rather than filled.
			if (dataEntry == null)
			{
				selectObjectWidget.SetActive(false);
			}
			else
			{
				selectObjectWidget.SetActive(true);
				selectObjectWidget.SetIcon(dataEntry.IconResource);
				selectObjectWidget.SetShineActive(dataEntry.IsBackgroundColorDefined);
				selectObjectWidget.IsLocked(dataEntry.IsLocked);
				// The counter shows only for limited packages; for example, 2 bought of a limit of
				// 5 formats 2 and 5 into "value_proportional_value", while a limit of 0 means
				// unlimited and shows nothing.
				selectObjectWidget.SetAmountAsText(dataEntry.PurchaseLimit > 0 ? Localize.Text("value_proportional_value", Localize.Number(dataEntry.PurchasedAmount), Localize.Number(dataEntry.PurchaseLimit)) : string.Empty);
				selectObjectWidget.SetDefaultBackgroundSprite(Configurations.FarmAssetConfiguration.GetResourceBackgroundSprite(dataEntry.IsBackgroundColorDefined ? dataEntry.BackgroundColorName : string.Empty));
				selectObjectWidget.SetBadgeIcon(dataEntry.BadgeName);
				selectObjectWidget.SetBadgeDecorationActive(!string.IsNullOrEmpty(dataEntry.BadgeName));
				selectObjectWidget.SetSelection(dataEntry.IsSelected);

				// Without a type icon the overlay is switched off, so a recycled widget does not
				// keep the previous entry's overlay.
				if (!string.IsNullOrEmpty(dataEntry.PackageTypeIcon))
				{
					selectObjectWidget.SetOverlayIcon(dataEntry.PackageTypeIcon);
				}
				else
				{
					selectObjectWidget.DeactivateOverlayIcon();
				}
			}
		}

		private void OnCellClicked(int index)
		{
			var dataEntry = this.oldDataSet[index];
			// A locked entry only drops its lockText tooltip at the widget and returns, so
			// ItemClicked never fires and the selection stays unchanged.
			if (dataEntry.IsLocked)
			{
				var buttonRectTransform = selectItems[index].GetTooltipPosition();
				TooltipService.DropTooltip(dataEntry.lockText, buttonRectTransform, FarmSpaceType.Screenspace);
				return;
			}

			ItemClicked?.Invoke(dataEntry);
		}

		private void OnInfoButtonClicked(int index)
		{
			var dataEntry = this.oldDataSet[index];
			var selectObjectWidget = selectItems[index];
			// The info text key is "tooltip_buildingBonus_" followed by the badge name, and the
			// box is anchored at the badge icon.
			TooltipService.ShowInfoBox(Localize.Text("tooltip_buildingBonus_"+dataEntry.BadgeName), selectObjectWidget.BadgeIconPosition, TooltipService.TopRightInfoBoxOffset, 500);

			// The info button also passes the entry on through ItemClicked, as a click does, but
			// without the lock check.
			ItemClicked.Dispatch(dataEntry);
		}
	}
}
