using System;

namespace PELSALIA.AoK
{
    /// <summary>
    /// The View to display all available Quests by ScrollRect
    /// </summary>
    [System.Serializable]
    public class QuestOverViewScroller : AEnhancedScrollerController<QuestOverViewComponent, QuestViewDataVO>
    {
        /// <summary>
        /// This callback is called when a quest is selected.
        /// </summary>
        private Action<QuestViewDataVO> selectionCallback;

        /// <summary>
        /// The quest, which is currently selected.
        /// </summary>
        public QuestViewDataVO SelectedQuest;

        /// <summary>
        /// Initializes the <see cref="QuestOverViewScroller"/> with the passed event to call when a quest is clicked.
        /// </summary>
        /// <param name="clicked">The object, which is called on quest clicked.</param>
        public void Init(Action<QuestViewDataVO> clicked)
        {
            // Calls the base Init before storing the callback and clearing any previous selection.
            this.Init();
            this.selectionCallback = clicked;
            Reset();
        }

        public void Reset()
        {
            SelectedQuest = null;
        }

        /// <summary>
        /// Called when an item is clicked. This happends only from outside.
        /// </summary>
        /// <param name="vo">The quest vo which was selected.</param>
        private void OnItemClicked(QuestViewDataVO vo)
        {
            selectionCallback.Dispatch(vo);
        }

        /// <summary>
        /// Selects the given quest and marks it as selected.
        /// Also informs the EnhancedScroller about the changed selection state.
        /// </summary>
        /// <param name="vo">The quest to select.</param>
        public void SelectItem(QuestViewDataVO vo)
        {
            // The old selection is cleared and redrawn first so only one entry shows as selected.
            // WasUpdated marks the entry for redraw.
            if (this.SelectedQuest != null)
            {
                this.SelectedQuest.Selected = false;
                this.SelectedQuest.WasUpdated = true;
                this.UpdateEntry(this.SelectedQuest);
            }
        
            // vo must not be null; it is dereferenced right away.
            this.SelectedQuest = vo;
            this.SelectedQuest.Selected = true;
            this.SelectedQuest.WasUpdated = true;
            this.UpdateEntry(this.SelectedQuest);
        }

        /// <summary>
        /// Deselects the currently selected quest and informs the EnhancedScroller about the changed selection state.
        /// </summary>
        public void DeSelect()
        {
            if (this.SelectedQuest != null)
            {
                this.SelectedQuest.Selected = false;
                this.SelectedQuest.WasUpdated = true;
                this.UpdateEntry(this.SelectedQuest);

                // Cleared after the update so UpdateEntry still gets the old entry.
                this.SelectedQuest = null;
            }
        }

        protected override void SetAdditionalDataToView(QuestOverViewComponent cellView)
        {
            cellView.SelectCallback = OnItemClicked;
        }
    }
}
