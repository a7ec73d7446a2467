/*
 * Shows trade offers in a scroller cell, with one TraderSelectWidget per slot. A slot's buy click
 * is forwarded as the matching TraderVO through ItemBuyButtonClicked.
 */
namespace PELSALIA.AoK
{
	using System;
	using Core.Localization;

	using UnityEngine;

    public class TraderCellView : AEnhancedScrollerCellView<TraderVO>
	{
		[SerializeField] 
		private TraderSelectWidget[] cellItems;

		public Action<TraderVO> ItemBuyButtonClicked;

		protected void Awake()
		{
			// Setup(i) gives each widget its slot index, which BuyClicked reports back to
			// OnBuyClicked.
			for (var i = 0; i < this.cellItems.Length; i++)
			{
				this.cellItems[i].Setup(i);
				this.cellItems[i].BuyClicked += this.OnBuyClicked;
			}
		}

		protected void OnDestroy()
		{
			for (var i = 0; i < this.cellItems.Length; i++)
			{
				this.cellItems[i].BuyClicked -= this.OnBuyClicked;
				this.cellItems[i].Destroy();
			}
		}

		protected override void ApplyDataEntry(TraderVO dataEntry, int index)
		{
			var cellItem = this.cellItems[index];
			// A null entry hides its slot and returns without updating the slot's texts or images.
			if (dataEntry == null)
			{
				cellItem.SetActive(false);
				return;
			}

			cellItem.SetAmountText(Localize.Number(dataEntry.Amount));
			cellItem.SetDiscountText(Localize.Number(dataEntry.Discount));
			cellItem.SetNewPriceText(Localize.Number(dataEntry.NewPrice));
			cellItem.SetOldPriceText(Localize.Number(dataEntry.OldPrice));
			cellItem.SetTooltipText(dataEntry.RewardDescText);
			cellItem.SetBuyable(!dataEntry.IsPurchased);
			cellItem.SetRewardImage(dataEntry.RewardIconName);
			cellItem.SetCostImage(dataEntry.CostIconName);
			cellItem.SetActive(true);
		}
		
		private void OnBuyClicked(int index)
		{
			// Looks up the entry at the clicked slot index in oldDataSet, so slot indexes must
			// line up with ApplyDataEntry's index.
			this.ItemBuyButtonClicked.Dispatch(this.oldDataSet[index]);
		}
	}
}
