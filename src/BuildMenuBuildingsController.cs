/*
 * Keeps a single selected building in the build menu's scrolling list. Clicks from cell views and
 * calls to SelectItem both go through OnItemClicked, which deselects and redraws the previous
 * entry, marks and redraws the new one, and passes it to the handler given to Init.
 */
using System;
using UnityEngine;

namespace PELSALIA.AoK
{
    [Serializable]
    public class BuildMenuBuildingsController : AEnhancedScrollerController<BuildingCellView, BuildingVO>
    {
        private Action<BuildingVO> ItemClickedHandler;

        public BuildingVO SelectedBuilding { get; private set; }

        public void Init(Action<BuildingVO> itemClickedHandler)
        {
            Init();

            ItemClickedHandler = itemClickedHandler;

            // Clears any earlier selection, so calling Init again starts with nothing selected.
            Reset();
        }

        /// <summary>
        /// Does nothing when no entry is selected; otherwise it unmarks the entry, flags it for
        /// refresh, redraws its cell and then forgets it.
        /// </summary>
        public void Reset()
        {
            if (SelectedBuilding != null)
            {
                SelectedBuilding.IsSelected = false;
                SelectedBuilding.WasUpdated = true;
                
                UpdateEntry(SelectedBuilding);

                SelectedBuilding = null;
            }
        }

        public void SelectItem(int id)
        {
            // Matches on Id, selects the first match and scrolls to its index; an unknown id
            // changes nothing.
            for (var i = 0; i < Data.Count; i++)
            {
                if (Data[i].Id == id)
                {
                    OnItemClicked(Data[i]);
                    JumpToIndex(i);
                    return;
                }
            }
        }
        
        private void OnItemClicked(BuildingVO buildingVO)
        {
            if (SelectedBuilding != null)
            {
                // Clicking the entry that is already selected returns here, so the handler is not
                // called a second time.
                if (SelectedBuilding.IsSameDataSet(buildingVO))
                {
                    return;
                }
             
                SelectedBuilding.IsSelected = false;
                SelectedBuilding.WasUpdated = true;
                UpdateEntry(SelectedBuilding);
            }

            SelectedBuilding = buildingVO;
            SelectedBuilding.IsSelected = true;

            UpdateEntry(SelectedBuilding);
            ItemClickedHandler.Invoke(SelectedBuilding);
        }

        protected override void SetAdditionalDataToView(BuildingCellView cellView)
        {
            // Routes each cell view's click back to OnItemClicked, which keeps selection state in
            // one place.
            cellView.ItemClicked = OnItemClicked;
        }
    }
}
