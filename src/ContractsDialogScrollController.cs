/*
 * Wraps the contracts scroller and keeps track of one selected row at a time. Init stores the
 * click and unlock callbacks, and SetAdditionalDataToView wires every cell view to this
 * controller. Selecting a row clears the flag on the old row, sets it on the new one, refreshes
 * both entries and then notifies the handler.
 */
using System;

namespace PELSALIA.AoK
{
    [System.Serializable]
    public class ContractsDialogScrollController : AEnhancedScrollerController<ContractsDialogCellView, ContractsDialogItemVO>
    {
        #region Action Properties

        private Action<ContractsDialogItemVO> ItemClickedHandler;
        private Action UnlockButtonClicked;

        #endregion

        #region Public Properties

        private ContractsDialogItemVO SelectedCellData { get; set; }

        /// <summary>
        /// Handed to each cell view through MoveUnlockIndicator; -1 is the starting value.
        /// </summary>
        public int UnlockableIndex = -1;

        #endregion

        #region Public Methods

        public void Init(Action<ContractsDialogItemVO> itemClickedHandler, Action unlockButtonClicked)
        {
            // The callbacks are stored before the base Init runs, so they are in place before any
            // cell view is set up.
            ItemClickedHandler = itemClickedHandler;
            UnlockButtonClicked = unlockButtonClicked;

            Init();
        }

        protected override void SetAdditionalDataToView(ContractsDialogCellView cellView)
        {
            cellView.ItemClicked = OnItemClicked;
            cellView.UnlockButtonClicked = OnUnlockButtonClicked;
            cellView.MoveUnlockIndicator(UnlockableIndex);
        }

        /// <summary>
        /// An index at or beyond Data.Count is ignored.
        /// </summary>
        public void SelectItem(int index)
        {
            if (Data.Count > index)
            {
                OnItemClicked( Data[index] );
                JumpToIndex(index);
            }
        }

        /// <summary>
        /// Linear search that selects the first row with a matching contract id; it does nothing if
        /// no row matches.
        /// </summary>
        public void SelectContractItem(int contractId)
        {
            for (int i = 0; i < Data.Count; i++)
            {
                if ( Data[ i ].ContractId == contractId )
                {
                    OnItemClicked( Data[ i ] );
                    JumpToIndex( i );
                    break;
                }
            }
        }

        /// <summary>
        /// Clears the selection mark and refreshes that entry without calling the click handler.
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

        #endregion

        #region Private Methods

        private void OnItemClicked(ContractsDialogItemVO contractVO)
        {
            if (SelectedCellData != null)
            {
                // Because Equals includes IsSelected, re-clicking the row that is already selected
                // matches here and returns without calling the handler again.
                if (SelectedCellData.Equals(contractVO))
                {
                    return;
                }

                SelectedCellData.IsSelected = false;
                // WasUpdated marks the entry as changed before UpdateEntry refreshes its cell.
                SelectedCellData.WasUpdated = true;
                UpdateEntry(SelectedCellData);
            }

            SelectedCellData = contractVO;
            SelectedCellData.IsSelected = true;
            SelectedCellData.WasUpdated = true;
            UpdateEntry(SelectedCellData);
            ItemClickedHandler?.Invoke(SelectedCellData);
        }

        private void OnUnlockButtonClicked()
        {
            UnlockButtonClicked.Dispatch();
        }

        #endregion
    }
}
