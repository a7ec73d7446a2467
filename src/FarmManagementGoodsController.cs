/*
 * Scroller controller for the goods list. It tracks one selected VO and reports selection changes
 * through the handler passed to Init. Selecting a VO clears the flag on the previous one, marks
 * both as updated and refreshes their cells. Choosing the data set that is already selected does
 * nothing, so the handler does not fire again.
 */
using System;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    [Serializable]
    public sealed class FarmManagementGoodsController : AEnhancedScrollerController<FarmManagementCellView, FarmManagementGoodVO>
    {
        public FarmManagementGoodVO SelectedCellData { get; private set; }
        private Action<FarmManagementGoodVO> ItemClickedHandler;

        public void Init(Action<FarmManagementGoodVO> itemClickedHandler)
        {
            ItemClickedHandler = itemClickedHandler;
            Init();
        }

        protected override void SetAdditionalDataToView(FarmManagementCellView cellView)
        {
            cellView.ItemClicked = OnItemClicked;
        }

        /// <summary>
        /// Out-of-range indexes, including any index on an empty list, are ignored.
        /// </summary>
        public void SelectItem(int index)
        {
            if (Data.Count > index)
            {
                JumpToIndex(index);
                OnItemClicked(Data[index]);
            }
        }

        /// <summary>
        /// Clears the selection without calling the handler, so the next selection of any item,
        /// even the same one, goes through.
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

        /// <summary>
        /// A resource that is not in the list leaves the selection unchanged.
        /// </summary>
        public void SelectItem(ResourcesType resource)
        {
            for (int i = 0; i < Data.Count; i++)
            {
                if (Data[i].ResourceType == resource)
                {
                    OnItemClicked(Data[i]);
                    JumpToIndex(i);
                    return;
                }
            }
        }

        private void OnItemClicked(FarmManagementGoodVO data)
        {
            if (SelectedCellData != null)
            {
                if (SelectedCellData.IsSameDataSet(data))
                {
                    return;
                }

                SelectedCellData.IsSelected = false;
                SelectedCellData.WasUpdated = true;
                UpdateEntry(SelectedCellData);
            }

            SelectedCellData = data;
            SelectedCellData.IsSelected = true;
            SelectedCellData.WasUpdated = true;
            UpdateEntry(SelectedCellData);

            ItemClickedHandler?.Invoke(SelectedCellData);
        }
    }
}
