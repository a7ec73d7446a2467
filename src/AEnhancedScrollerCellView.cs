using EnhancedUI.EnhancedScroller;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Cell view of an AEnhancedScrollerController; one cell shows dataPerCell entries, and the
    /// entry index passed to ApplyDataEntry is the slot inside the cell.
    /// </summary>
    public abstract class AEnhancedScrollerCellView<D> : EnhancedScrollerCellView where D : AEnhancedScrollerCellVO<D>
    {
        /// <summary>
        /// The entries this cell shows; an empty slot of a partly filled last cell is null.
        /// </summary>
        protected D[] oldDataSet;

        /// <summary>
        /// Applies an entry only when it is new in its slot, differs from the one shown, or is
        /// flagged WasUpdated; the flag is cleared once applied. Null entries are always applied,
        /// so their slot is emptied.
        /// </summary>
        public void SetViewData(params D[] dataSet)
        {
            if (dataSet == null)
            {
                return;
            }

            for (int i = 0; i < dataSet.Length; i++)
            {
                D newEntry = dataSet[i];
                D oldEntry = oldDataSet != null && i < oldDataSet.Length ? oldDataSet[i] : null;
                if (newEntry == null || oldEntry == null || newEntry.WasUpdated
                    || (!ReferenceEquals(oldEntry, newEntry) && !oldEntry.Equals(newEntry)))
                {
                    ApplyDataEntry(newEntry, i);
                    if (newEntry != null)
                    {
                        newEntry.WasUpdated = false;
                    }
                }
            }

            oldDataSet = dataSet;
        }

        /// <summary>
        /// Re-applies the entries of the current data that were flagged WasUpdated.
        /// </summary>
        public override void RefreshCellView()
        {
            SetViewData(oldDataSet);
        }

        protected abstract void ApplyDataEntry(D dataEntry, int index);
    }
}
