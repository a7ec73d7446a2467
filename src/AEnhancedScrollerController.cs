/*
 * Feeds an EnhancedScroller from a list of data entries, packing dataPerCell entries into each
 * cell and reporting the cell count and a fixed cell size taken from the prefab. SetData swaps in
 * a new list and reloads the scroller, either jumping to the cell that holds a given entry or
 * keeping the current scroll position. UpdateEntry copies a changed entry into the matching stored
 * entry and refreshes only the active cell views, so the stored list objects stay the same
 * instances. Subclasses add per-view wiring through SetAdditionalDataToView.
 */
namespace PELSALIA.AoK
{
    using EnhancedUI.EnhancedScroller;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Text;
    using UnityEngine;
    using UnityEngine.UI;

    [Serializable]
    public abstract partial class AEnhancedScrollerController<V, D> : IEnhancedScrollerDelegate
        where V : AEnhancedScrollerCellView<D>
        where D : AEnhancedScrollerCellVO<D>
    {
        [SerializeField, Tooltip("The scroller we want to use")]
        protected EnhancedScroller scroller;
        /// <summary>
        /// Divisor for every entry-to-cell conversion in this class; a value of 0 would make
        /// GetNumberOfCells and JumpToIndex divide by zero.
        /// </summary>
        [SerializeField, Tooltip("How many data entries have a cell? Min: 1")]
        protected int dataPerCell = 1;
        [SerializeField, Tooltip("The prefab we want so use for a cell")]
        protected V prefab;

        private bool isInitalized;
        protected IList<D> Data;

        /// <summary>
        /// Source of the size returned by GetCellViewSize: width for horizontal scrollers, height
        /// otherwise, so every cell has the same size.
        /// </summary>
        private Rect prefabRect;

        private Canvas canvasRef;
        private GraphicRaycaster rayCaster;
        protected abstract void SetAdditionalDataToView(V cellView);

        public Action DataSet;

        private void OnCellViewVisibilityChanged(EnhancedScrollerCellView cellView)
        {
            this.scroller.RefreshActiveCellViews();
        }

        public void Activate(bool state)
        {
            this.rayCaster.enabled = state;
        }

        public void EnableScroller(bool value)
        {
            scroller.gameObject.SetActive(value);
        }

        public void SetData(IList<D> data, int indexToFocus = -1)
        {
            this.Data = data;

            if (indexToFocus > -1)
            {
                // Converts an entry index into the index of the cell holding it, e.g. entry 7 with
                // 3 entries per cell lands in cell 2.
                var dataIndex = indexToFocus / this.dataPerCell;

                indexToFocus = dataIndex;
                // The reload starts at position 0 and the jump then moves to the target cell;
                // without a focus index, the else branch reloads at the current normalized
                // position so the view does not jump.
                this.scroller.ReloadData(0);

                this.scroller.JumpToDataIndex(indexToFocus);
            }

            else
            {
                this.scroller.ReloadData(this.scroller.NormalizedScrollPosition);
            }

            this.DataSet.Dispatch();
        }

        public void JumpToIndex(int index)
        {
            int cellIndex = index / this.dataPerCell;
            this.scroller.JumpToDataIndex(cellIndex, 0, 0, false, EnhancedScroller.TweenType.immediate, 0, null);
        }

        /// <summary>
        /// Finds the first stored entry with the same identity, copies the new values into it and
        /// marks it updated. Entries with no match are ignored, and the stored object keeps its
        /// identity because only its fields change.
        /// </summary>
        public void UpdateEntry(D dataEntry)
        {
            // double check for nullValue, since Data might not be set when we get the update
            if (Data == null)
                return;

            for (int i = 0; i < this.Data.Count; i++)
            {
                if (this.Data[i].IsSameDataSet(dataEntry))
                {
                    this.Data[i].Copy(dataEntry);
                    this.Data[i].WasUpdated = true;
                    this.scroller.RefreshActiveCellViews();
                    break;
                }
            }
        }

        public void RefreshActiveCellViews()
        {
            this.scroller.RefreshActiveCellViews();
        }

        #region IEnhacedScrollerDelegate implementation
        /// <summary>
        /// Returns the number of cells the scroller will display
        /// </summary>
        /// <param name="enhancedScroller">The scroller</param>
        /// <returns>The number of cells that will be displayed</returns>
        public virtual int GetNumberOfCells(EnhancedScroller enhancedScroller)
        {
            // Null and empty lists both report zero cells.
            if (Data == null || Data.Count == 0)
                return 0;

            // Rounds the division up so a partly filled last cell still counts, e.g. 7 entries
            // with 3 per cell gives 2 full cells plus 1 for the remainder, so 3 cells.
            var returnAmount = Data.Count / dataPerCell;

            if ((Data.Count % dataPerCell) > 0)
            {
                returnAmount += 1;
            }

            return returnAmount;
        }

        public virtual float GetCellViewSize(EnhancedScroller enhancedScroller, int dataIndex)
        {
            return enhancedScroller.scrollDirection == EnhancedScroller.ScrollDirectionEnum.Horizontal ? this.prefabRect.width : this.prefabRect.height;
        }

        #endregion

        /// <summary>
        /// Only drops the reference; the scroller is not reloaded here, and UpdateEntry becomes a
        /// no-op until SetData runs again.
        /// </summary>
        public void ClearData()
        {
            this.Data = null;
        }

        /// <summary>
        /// Calls are removed outside editor builds, so this naming only exists in the editor. Null
        /// entries are skipped, giving names such as "Cell: ImprovementId: 4, Level: 2".
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        private static void SetCellName(UnityEngine.Object go, IEnumerable<D> dataVO)
        {
            StringBuilder debugInfoSb = new StringBuilder("Cell:");

            foreach (var value in dataVO)
            {
                if (value != null)
                {
                    debugInfoSb.Append(" " + value.MiniDebugInfo);
                }
            }

            go.name = debugInfoSb.ToString();
        }
    }
}
