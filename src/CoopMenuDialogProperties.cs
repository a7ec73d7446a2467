/*
 * Carries which coop to show in detail and which tab to preselect when the coop menu opens.
 */
namespace PELSALIA.AoK {
    public class CoopMenuDialogProperties : IUIProperties {
        public enum CoopMenuTab {
            None,
            Edit,
            Search,
            Help,
            Chat,
            Projects
        }

        public long DetailViewCoopId;
        public CoopMenuTab PreselectedTab;
    }
}
