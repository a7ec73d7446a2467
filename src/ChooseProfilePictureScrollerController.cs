/*
 * Scroller controller that keeps track of a single selected profile picture VO and forwards each
 * new selection to the handler given in Init.
 */
using System;
using System.Linq;

namespace PELSALIA.AoK
{
    [Serializable]
    public class ChooseProfilePictureScrollerController : AEnhancedScrollerController<ChooseProfilePictureCellView, ChooseProfilePictureVO>
    {
        public ChooseProfilePictureVO SelectedCellData { get; private set; }

        private Action<ChooseProfilePictureVO> ItemClickedHandler;

        public void Init(Action<ChooseProfilePictureVO> itemClickedHandler)
        {
            ItemClickedHandler = itemClickedHandler;
            Init();
        }

        /// <summary>
        /// Ignores VOs that are not in the current scroller data, so a stale or unmatched VO never
        /// becomes selected.
        /// </summary>
        public void SelectItem(ChooseProfilePictureVO voData)
        {
            if (Data.Contains(voData))
            {
                OnItemClicked(voData);
            }
        }

        /// <summary>
        /// Clears the flag on the previous selection and sets it on the new one, marking both
        /// WasUpdated and refreshing their entries before calling the handler. The early return on
        /// a matching id stops the dialog's handler, which calls SelectItem again, from recursing.
        /// </summary>
        private void OnItemClicked(ChooseProfilePictureVO voData)
        {
            if (SelectedCellData != null)
            {
                if (SelectedCellData.IsSameDataSet(voData))
                    return;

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

        /// <summary>
        /// Wires every cell view's click straight to OnItemClicked.
        /// </summary>
        protected override void SetAdditionalDataToView(ChooseProfilePictureCellView cellView)
        {
            cellView.ItemClicked = OnItemClicked;
        }
    }
}
