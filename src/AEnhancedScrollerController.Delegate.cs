namespace PELSALIA.AoK
{
    using EnhancedUI.EnhancedScroller;
    using UnityEngine;
    using UnityEngine.UI;

    public abstract partial class AEnhancedScrollerController<V, D>
    {
        /// <summary>
        /// Makes this controller the scroller's delegate. The scroller gets its own canvas and
        /// raycaster, so Activate can switch its input alone. Later calls do nothing.
        /// </summary>
        public void Init()
        {
            if (isInitalized)
                return;

            this.prefabRect = this.prefab.GetComponent<RectTransform>().rect;

            this.canvasRef = this.scroller.GetComponent<Canvas>();
            if (this.canvasRef == null)
                this.canvasRef = this.scroller.gameObject.AddComponent<Canvas>();

            this.rayCaster = this.scroller.GetComponent<GraphicRaycaster>();
            if (this.rayCaster == null)
                this.rayCaster = this.scroller.gameObject.AddComponent<GraphicRaycaster>();

            this.scroller.Delegate = this;
            this.scroller.cellViewVisibilityChanged = OnCellViewVisibilityChanged;
            isInitalized = true;
        }

        /// <summary>
        /// Cell dataIndex shows the entries dataIndex * dataPerCell onward; slots past the end of
        /// Data get null.
        /// </summary>
        public virtual EnhancedScrollerCellView GetCellView(EnhancedScroller enhancedScroller, int dataIndex, int cellIndex)
        {
            V cellView = (V) enhancedScroller.GetCellView(this.prefab);

            D[] cellData = new D[this.dataPerCell];
            int start = dataIndex * this.dataPerCell;
            for (int i = 0; i < this.dataPerCell; i++)
            {
                cellData[i] = start + i < this.Data.Count ? this.Data[start + i] : null;
            }

            SetAdditionalDataToView(cellView);
            cellView.SetViewData(cellData);
            SetCellName(cellView.gameObject, cellData);

            return cellView;
        }
    }
}
