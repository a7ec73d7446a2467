/*
 * Tracks the single selected nursery recipe in the scroller and reports clicks on it to the
 * handler given to Init.
 */
using System;
using EnhancedUI.EnhancedScroller;
using UnityEngine;

namespace PELSALIA.AoK
{
	[Serializable]
	public class NurseryScrollController :
		AEnhancedScrollerController<NurseryScrollerCellView, NurseryScrollerItemVO>
	{
		private NurseryScrollerItemVO SelectedRecipe { get; set; }

		private Action<int> ItemClickedHandler;

		public void Init(Action<int> itemClickedHandler)
		{
			Init();
			ItemClickedHandler = itemClickedHandler;
		}

		protected override void SetAdditionalDataToView(NurseryScrollerCellView cellView)
		{
			cellView.ItemClicked = OnItemClicked;
		}

		/// <summary>
		/// WasUpdated is set so the deselected entry redraws; afterwards nothing is selected.
		/// </summary>
		public void Reset()
		{
			if (SelectedRecipe != null)
			{
				SelectedRecipe.IsSelected = false;
				SelectedRecipe.WasUpdated = true;
				UpdateEntry(SelectedRecipe);
				SelectedRecipe = null;
			}
		}

		public void SelectItem(int id)
		{
			// Linear search by recipe id; no match leaves the selection unchanged and does not
			// scroll.
			for (var i = 0; i < Data.Count; i++)
			{
				if (Data[i].RecipeId == id)
				{
					OnItemClicked(Data[i]);
					JumpToIndex(i);
					return;
				}
			}
		}

		private void OnItemClicked(NurseryScrollerItemVO improvementVO)
		{
			if (SelectedRecipe != null)
			{
				// Clicking the selected entry again returns early, so the handler is not called
				// twice.
				if (SelectedRecipe.IsSameDataSet(improvementVO))
				{
					return;
				}

				SelectedRecipe.IsSelected = false;
				UpdateEntry(SelectedRecipe);
			}

			SelectedRecipe = improvementVO;
			SelectedRecipe.IsSelected = true;
			UpdateEntry(SelectedRecipe);

			ItemClickedHandler.Invoke(improvementVO.RecipeId);
		}
	}
}
