/*
 * Holds the tab and the improvement to preselect when the contracts dialog opens.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class ContractDialogProperties : IUIProperties
    {
        public MarketMenuCategoryType PreselectionTab;
        public MarketImprovementsType PreselectionImprovement;
    }
}
