/*
 * Carries the tab to show and an optional preselected building id, where -1 means none, into the
 * build menu's properties update.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class BuildMenuProperties : IUIProperties
    {
        public BuildMenuCategoryType Tab = BuildMenuCategoryType.ChooseAutomatically;
        public int PreselectedBuildingId = -1;
    }
}
