using System;
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// The QuestOverview Cell will display data about a quest in the Quest-Window Dialog.
    /// </summary>
    public class QuestOverViewComponent : AEnhancedScrollerCellView<QuestViewDataVO>
    {
        /// <summary>
        /// Called with the data of the clicked widget; set by the scroller through
        /// SetAdditionalDataToView.
        /// </summary>
        public Action<QuestViewDataVO> SelectCallback;

        /// <summary>
        /// One cell holds several widgets; the entry index passed to ApplyDataEntry picks the
        /// widget and must be below widgets.Length.
        /// </summary>
        [SerializeField]
        protected QuestOverviewWidget[] widgets;

        private QuestViewDataVO[] data;

        private bool initalized;

        /// <summary>
        /// Lazy one-time setup. The index is copied into a local so each click handler keeps its
        /// own slot instead of sharing the loop variable.
        /// </summary>
        private void Init()
        {
            for (int i = 0; i < widgets.Length; i++)
            {
                var index = i;
                widgets[i].Init();
                widgets[i].Clicked += () => OnWidgetClicked(index);
            }

            // One data slot per widget, same indices as widgets.
            this.data = new QuestViewDataVO[widgets.Length];

            initalized = true;
        }

        protected override void ApplyDataEntry(QuestViewDataVO dataEntry, int index)
        {
            if (!this.initalized)
            {
                this.Init();
            }

           this.data[index] = dataEntry;
           this.widgets[index].Setup(dataEntry);
        }

        private void OnWidgetClicked(int index)
        {
            SelectCallback.Dispatch(data[index]);
        }
    }
}
