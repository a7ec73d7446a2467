/*
 * Runs the coop project scroller and keeps track of a single selected project. Cell clicks and
 * SelectItem both go through OnItemClicked: it clears the previous selection, marks and refreshes
 * the new one, then reports it to the handler given in Init.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    [System.Serializable]
    public class CoopProjectListController : AEnhancedScrollerController<CoopProjectCellView, CoopProjectData>
    {
        private CoopProjectData SelectedProject { get; set; }

        private System.Action<CoopProjectData> projectItemClickHandler;

        public void Init(System.Action<CoopProjectData> itemClickedHandler)
        {
            // The base setup runs before the handler is stored and any old selection is cleared.
            Init();
            projectItemClickHandler = itemClickedHandler;
            Reset();
        }

        public void Reset()
        {
            if (SelectedProject != null)
            {
                SelectedProject.IsSelected = false;
                // The entry is flagged as updated before it is refreshed, so that its cleared
                // selection is redrawn.
                SelectedProject.WasUpdated = true;
                UpdateEntry(SelectedProject);
                SelectedProject = null;
            }
        }

        public void SelectItem(int projectTypeId)
        {
            // Only the first project with a matching type id is selected, and the list scrolls to
            // it. If none matches, nothing changes.
            for (int i = 0; i < Data.Count; i++)
            {
                if(Data[i].ProjectTypeId == projectTypeId)
                {
                    OnItemClicked(Data[i]);
                    JumpToIndex(i);
                    return;
                }
            }
        }

        private void OnItemClicked(CoopProjectData coopProject)
        {
            // The old entry is deselected only when it is a different data set, so clicking the
            // selected project again keeps it selected.
            if (SelectedProject != null && !SelectedProject.IsSameDataSet(coopProject))
            {
                SelectedProject.IsSelected = false;
                UpdateEntry(SelectedProject);
            }

            SelectedProject = coopProject;
            SelectedProject.IsSelected = true;
            UpdateEntry(SelectedProject);
            projectItemClickHandler.Dispatch(SelectedProject);
        }

        protected override void SetAdditionalDataToView(CoopProjectCellView cellView)
        {
            // Every cell view routes its clicks into this controller's selection logic.
            cellView.ItemClicked = OnItemClicked;
        }
    }
}
