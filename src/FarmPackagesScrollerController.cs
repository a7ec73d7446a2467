/*
 * Keeps a single selected entry across all cells of the package scroller. Cells receive
 * OnItemClicked through SetAdditionalDataToView. Selecting clears the flags on the old entry,
 * marks the new one, pushes both through UpdateEntry, and then forwards the new entry to the
 * handler given in Init.
 */
using System;

namespace PELSALIA.AoK
{
    [Serializable]
    public class FarmPackagesScrollerController : AEnhancedScrollerController<FarmPackagesCellView, FarmPackagesCellVO>
    {
        private Action<FarmPackagesCellVO> ItemClickedHandler;
        
        public FarmPackagesCellVO SelectedCellData { get; private set; }

        public void Init(Action<FarmPackagesCellVO> itemClickedHandler)
        {
	        ItemClickedHandler = itemClickedHandler;
	        base.Init();
        }

        public void SelectItem(int index)
        {
				// An index past the end of the data is ignored.
				if(Data.Count > index)
				{
					OnItemClicked(Data[index]);
					JumpToIndex(index);
				}
        }

        /// <summary>
        /// Unmarks the current entry without calling the handler.
        /// </summary>
        public void Reset()
        {
	        if (SelectedCellData != null)
	        {
		        SelectedCellData.IsSelected = false;
		        SelectedCellData.WasUpdated = true;
		        UpdateEntry(SelectedCellData);
		        SelectedCellData = null;
	        }
        }

        private void OnItemClicked(FarmPackagesCellVO voData)
        {     
			if (SelectedCellData != null)
			{
				// Choosing the already selected data set returns early, so the handler is not
				// called again.
				if (SelectedCellData.IsSameDataSet(voData))
				{
					return;
				}

				SelectedCellData.IsSelected = false;
				SelectedCellData.WasUpdated = true;
				UpdateEntry(SelectedCellData);
			}

			SelectedCellData = voData;
			SelectedCellData.IsSelected = true;
			SelectedCellData.WasUpdated = true;
			UpdateEntry(SelectedCellData);

			ItemClickedHandler?.Invoke(SelectedCellData);
        }

        protected override void SetAdditionalDataToView(FarmPackagesCellView cellView)
        {
	        cellView.ItemClicked = OnItemClicked;
        }
    }
}
