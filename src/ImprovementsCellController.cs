/*
 * Runs the improvements scroller and tracks one selected entry. Cell views send clicks to
 * OnItemClicked through SetAdditionalDataToView. That method clears the previous selection, marks
 * the new entry and refreshes both through UpdateEntry. It then reports the id and current level
 * to the handler given to Init.
 */
namespace PELSALIA.AoK
{
    using System;
    using UnityEngine;

    [Serializable]
    public class ImprovementsCellController : AEnhancedScrollerController<ImprovementCellView, ImprovementCellVO>
    {
        private Action<int, int> ItemClickedHandler;
        public ImprovementCellVO SelectedImprovement { get; private set; }

        /// <summary>
        /// Initialize the Improvement Scroller Cell controller
        /// </summary>
        /// <param name="itemClickedHandler">point to handle the item click</param>
        public void Init(Action<int, int> itemClickedHandler)
        {
            Init();
            ItemClickedHandler = itemClickedHandler;
        }

        #region AEnhancedScrollerController Overrides

        protected override void SetAdditionalDataToView(ImprovementCellView cellView)
        {
            cellView.ItemClicked = OnItemClicked;
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Clears the selection and refreshes the cell that showed it; with nothing selected it
        /// does nothing.
        /// </summary>
        public void Reset()
        {
            if (SelectedImprovement != null)
            {
                SelectedImprovement.IsSelected = false;
                SelectedImprovement.WasUpdated = true;

                UpdateEntry(SelectedImprovement);
                SelectedImprovement = null;
            }
        }

        /// <summary>
        /// Needs data to be set, and only the first entry with the id is used; its entry index is
        /// turned into a cell index by JumpToIndex.
        /// </summary>
        public void SelectItem(int id)
        {
            for (int i=0; i < Data.Count; i ++)
            {
                if (Data[i].ImprovementId == id)
                {
                    OnItemClicked(Data[i]);
                    JumpToIndex(i);
                    break;
                }
            }
        }

        #endregion
        #region Private Methods 

        private void OnItemClicked(ImprovementCellVO improvementVO)
        {
            if (SelectedImprovement != null)
            {
                // Clicking the selected improvement again changes nothing and does not invoke the
                // handler.
                if (SelectedImprovement.IsSameDataSet(improvementVO))
                    return;

                SelectedImprovement.IsSelected = false;
                UpdateEntry(SelectedImprovement);
            }

            SelectedImprovement = improvementVO;
            SelectedImprovement.IsSelected = true;

            UpdateEntry(SelectedImprovement);
            // Invoked after both cells are refreshed, with the values of the clicked entry.
            ItemClickedHandler.Invoke(improvementVO.ImprovementId, improvementVO.CurrentLevel);
        }

        #endregion

    }
}
