/*
 * One scroller cell holding several recipe slots; each slot is set up with its index, and clicks
 * come back by that index. A locked recipe shows a required-level tooltip at the slot's cached
 * position, and any other recipe is passed to ItemClicked.
 */
using System;
using Core.Localization;
using EnhancedUI.EnhancedScroller;
using UnityEngine;

namespace PELSALIA.AoK
{
	public class NurseryScrollerCellView : AEnhancedScrollerCellView<NurseryScrollerItemVO>
	{
		public Action<NurseryScrollerItemVO> ItemClicked { private get; set; }

		[SerializeField]
		private SelectObjectWidget[] selectItems;

		private Vector3[] tooltipPositions;

		protected void Start()
		{
			// Tooltip positions are cached once here, per slot index.
			tooltipPositions = new Vector3[selectItems.Length];
			for (var i = 0; i < selectItems.Length; i++)
			{
				selectItems[i].Setup(i);
				selectItems[i].ItemClicked += OnClick;
				tooltipPositions[i] = selectItems[i].GetTooltipPosition();
			}
		}

		protected void OnDestroy()
		{
			foreach (SelectObjectWidget selectItem in selectItems)
			{
				// Drops the slot click handlers so they no longer reach this cell.
				selectItem.ItemClicked = null;
			}
		}

		private void OnClick(int index)
		{
			NurseryScrollerItemVO recipe = oldDataSet[index];
			if (recipe.IsLocked)
			{
				TooltipService.DropTooltip(Localize.Text("floatingText_requBuildingLevel", recipe.RequiredLevel),
					tooltipPositions[index], FarmSpaceType.Screenspace, 0);
			}
			else
			{
				ItemClicked.Dispatch(oldDataSet[index]);
			}
		}

		protected override void ApplyDataEntry(NurseryScrollerItemVO dataEntry, int index)
		{
			SelectObjectWidget selectItem = selectItems[index];
			// A null entry hides the slot instead of drawing it.
			if (dataEntry == null)
			{
				selectItem.SetActive(false);
				return;
			}

			selectItem.SetActive(true);
			selectItem.SetIcon(dataEntry.IconName);
			// An empty PremiumType hides the shine.
			selectItem.SetShineActive(!string.IsNullOrEmpty(dataEntry.PremiumType));
			selectItem.SetDefaultBackgroundSprite(
				Configurations.FarmAssetConfiguration.GetResourceBackgroundSprite(dataEntry.PremiumType));
			selectItem.IsLocked(dataEntry.IsLocked);
			selectItem.SetSelection(dataEntry.IsSelected);
		}
	}
}
