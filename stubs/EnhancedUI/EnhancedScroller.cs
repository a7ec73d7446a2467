// Stand-in for EnhancedScroller (EnhancedUI.EnhancedScroller): a list that asks its delegate for the
// number of cells, their sizes and their views, and creates a view for every cell under itself
// (nothing is culled, as nothing is drawn). Views are recycled by cellIdentifier on reload. The
// scroll position is kept in pixels along the scroll axis; jumps are immediate.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public delegate void CellViewVisibilityChangedDelegate(EnhancedScrollerCellView cellView);
    public delegate void ScrollerScrolledDelegate(EnhancedScroller scroller, Vector2 val, float scrollPosition);
    public delegate void ScrollerSnappedDelegate(EnhancedScroller scroller, int cellIndex, int dataIndex, EnhancedScrollerCellView cellView);
    public delegate void ScrollerScrollingChangedDelegate(EnhancedScroller scroller, bool scrolling);

    public class EnhancedScrollerCellView : MonoBehaviour
    {
        public string cellIdentifier;
        [NonSerialized] public int cellIndex;
        [NonSerialized] public int dataIndex;
        [NonSerialized] public bool active;

        public virtual void RefreshCellView() { }
    }

    public class EnhancedScroller : MonoBehaviour
    {
        public enum ScrollDirectionEnum { Vertical, Horizontal }
        public enum TweenType { immediate, linear, spring, easeInQuad, easeOutQuad, easeInOutQuad }
        public enum LoopJumpDirectionEnum { Closest, Up, Down }

        public ScrollDirectionEnum scrollDirection;
        public float spacing;
        public bool snapping;

        public CellViewVisibilityChangedDelegate cellViewVisibilityChanged;
        public ScrollerScrolledDelegate scrollerScrolled;
        public ScrollerSnappedDelegate scrollerSnapped;
        public ScrollerScrollingChangedDelegate scrollerScrollingChanged;

        private IEnhancedScrollerDelegate _delegate;
        private readonly List<EnhancedScrollerCellView> activeCells = new List<EnhancedScrollerCellView>();
        private readonly List<EnhancedScrollerCellView> recycledCells = new List<EnhancedScrollerCellView>();
        private readonly List<float> offsets = new List<float>();
        private float scrollPosition;

        public IEnhancedScrollerDelegate Delegate
        {
            get => _delegate;
            set { _delegate = value; reloadData = true; }
        }

        private bool reloadData = true;

        protected virtual void Update()
        {
            if (reloadData) ReloadData();
        }

        public int NumberOfCells => _delegate?.GetNumberOfCells(this) ?? 0;

        /// <summary>The length beyond the first cell's start that can be scrolled (the sum of cell sizes and spacing).</summary>
        public float ScrollSize => offsets.Count > 1 ? offsets[offsets.Count - 1] : 0;

        public float ScrollPosition
        {
            get => scrollPosition;
            set
            {
                scrollPosition = Mathf.Clamp(value, 0, ScrollSize);
                float n = NormalizedScrollPosition;
                scrollerScrolled?.Invoke(this, scrollDirection == ScrollDirectionEnum.Vertical ? new Vector2(0, 1 - n) : new Vector2(n, 0), scrollPosition);
            }
        }

        /// <summary>
        /// Here ScrollSize is the full content length, so this fraction reaches 1 only when the
        /// position equals the total length of all cells and spacing. In EnhancedScroller the
        /// scrollable size is the content minus the viewport.
        /// </summary>
        public float NormalizedScrollPosition => ScrollSize > 0 ? scrollPosition / ScrollSize : 0;

        public int StartCellViewIndex => activeCells.Count > 0 ? 0 : -1;
        public int EndCellViewIndex => activeCells.Count - 1;

        /// <summary>Recycles every view, then asks the delegate for the cells again and creates a view for each.</summary>
        public void ReloadData(float scrollPositionFactor = 0)
        {
            reloadData = false;
            foreach (EnhancedScrollerCellView cell in activeCells.ToArray()) Recycle(cell);
            activeCells.Clear();
            offsets.Clear();
            if (_delegate == null) return;
            int count = _delegate.GetNumberOfCells(this);
            float offset = 0;
            for (int i = 0; i < count; i++)
            {
                offsets.Add(offset);
                offset += _delegate.GetCellViewSize(this, i) + (i < count - 1 ? spacing : 0);
            }
            offsets.Add(offset);
            for (int i = 0; i < count; i++)
            {
                EnhancedScrollerCellView cell = _delegate.GetCellView(this, i, i);
                if (cell == null) continue;
                cell.cellIndex = i;
                cell.dataIndex = i;
                cell.active = true;
                cell.transform.SetParent(transform, false);
                cell.transform.SetSiblingIndex(i);
                activeCells.Add(cell);
                cellViewVisibilityChanged?.Invoke(cell);
            }
            ScrollPosition = Mathf.Clamp01(scrollPositionFactor) * ScrollSize;
        }

        private void Recycle(EnhancedScrollerCellView cell)
        {
            if (cell == null) return;
            cell.active = false;
            cellViewVisibilityChanged?.Invoke(cell);
            cell.gameObject.SetActive(false);
            recycledCells.Add(cell);
        }

        /// <summary>A view for a cell: a recycled one with the prefab's cellIdentifier, else a new copy of the prefab under the scroller.</summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            EnhancedScrollerCellView cell = recycledCells.Find(c => c != null && c.cellIdentifier == cellPrefab.cellIdentifier);
            if (cell != null)
            {
                recycledCells.Remove(cell);
                cell.gameObject.SetActive(true);
                return cell;
            }
            GameObject go = Instantiate(cellPrefab.gameObject, transform);
            go.SetActive(true);
            return go.GetComponent<EnhancedScrollerCellView>();
        }

        public void RefreshActiveCellViews()
        {
            foreach (EnhancedScrollerCellView cell in activeCells.ToArray())
                if (cell != null) cell.RefreshCellView();
        }

        public EnhancedScrollerCellView GetCellViewAtDataIndex(int dataIndex) => activeCells.Find(c => c != null && c.dataIndex == dataIndex);

        public float GetScrollPositionForDataIndex(int dataIndex) =>
            offsets.Count == 0 ? 0 : offsets[Mathf.Clamp(dataIndex, 0, offsets.Count - 1)];

        /// <summary>
        /// scrollerOffset, cellOffset, useSpacing, loopJumpDirection and forceCalculateRange are
        /// ignored, and jumpComplete runs at once. In EnhancedScroller the two offsets place the
        /// cell at a fraction of the viewport, and jumpComplete runs when the tween ends.
        /// </summary>
        public void JumpToDataIndex(int dataIndex, float scrollerOffset = 0, float cellOffset = 0, bool useSpacing = true,
            TweenType tweenType = TweenType.immediate, float tweenTime = 0, Action jumpComplete = null,
            LoopJumpDirectionEnum loopJumpDirection = LoopJumpDirectionEnum.Closest, bool forceCalculateRange = false)
        {
            ScrollPosition = GetScrollPositionForDataIndex(dataIndex);
            jumpComplete?.Invoke();
        }

        /// <summary>The index of the cell at the scroll position.</summary>
        public int GetCurrentIndex()
        {
            int count = offsets.Count - 1;
            for (int i = count - 1; i >= 0; i--)
                if (scrollPosition >= offsets[i] - 0.5f) return i;
            return 0;
        }

        /// <summary>Moves by the given number of cells and snaps there.</summary>
        public void Snap(int direction = 0)
        {
            int count = NumberOfCells;
            if (count == 0) return;
            int index = Mathf.Clamp(GetCurrentIndex() + direction, 0, count - 1);
            JumpToDataIndex(index);
            scrollerSnapped?.Invoke(this, index, index, GetCellViewAtDataIndex(index));
        }
    }
}
