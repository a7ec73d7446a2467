/*
 * Scroller controller for trader cells. It forwards each cell's buy click to the handler given in
 * Init, and it refreshes its list by updating only the entries that changed, unless the number of
 * entries differs.
 */
using System;
using System.Collections.Generic;

namespace PELSALIA.AoK
{
	[Serializable]
	public class TraderScrollController : AEnhancedScrollerController<TraderCellView, TraderVO>
	{
		private Action<TraderVO> ItemClickedHandler;

		public void Init(Action<TraderVO> itemClickedHandler)
		{
			// Base initialisation runs before the handler is stored.
			Init();

			ItemClickedHandler = itemClickedHandler;
		}

		private void OnItemBuyClicked(TraderVO traderVO)
		{
			ItemClickedHandler.Dispatch(traderVO);
		}

		protected override void SetAdditionalDataToView(TraderCellView cellView)
		{
			// Every cell view the base hands over gets the same buy callback.
			cellView.ItemBuyButtonClicked = OnItemBuyClicked;
		}

		public void UpdateData(IList<TraderVO> values)
		{
			// If there is no cached data yet, or the count has changed, the whole list is
			// replaced. Otherwise each incoming entry is matched to a cached one by Id, only
			// changed entries are updated, and an entry whose Id matches no cached one is not
			// applied.
			if (Data == null || Data.Count != values.Count)
			{
				SetData(values, -1);
			}
			else
			{
				for (int i = 0; i < values.Count; i++)
				{
					CompareNewDataWithCachedData(values[i]);
				}
			}
		}

		// check if cached data is different and change it in our enhanced scroller if we find a change
		private void CompareNewDataWithCachedData(TraderVO entry)
		{
			// IsSameDataSet matches by Id while Equals compares every field, so this loop finds
			// the cached entry for the same offer whose contents differ, updates it and stops.
			for (int i = 0; i < Data.Count; i++)
			{
				if (Data[i].IsSameDataSet(entry)
				    && !Data[i].Equals(entry))
				{
					UpdateEntry(entry);
					return;
				}
			}
		}
	}
}
