/*
 * Opening parameters for the quest dialog: tab index and an optional quest to preselect.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class QuestDialogProperties : IUIProperties
    {
        public QuestsType PreselectedQuest;
        
        public int TabIndex = -1;
    }
}
