using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Options chosen when opening the farm management dialog.
    /// </summary>
    public class FarmManagementDialogProperties : IUIProperties
    {
        /// <summary>
        /// Decide what tab to show when opening the Farm Management Dialog.
        /// </summary>
        public FarmManagementTabType Tab;

        /// <summary>
        /// Auto selects a specific Resource in the Sell tab.
        /// Leave empty to keep default behavior of selecting best sellable prices.
        /// </summary>
        public ResourcesType PreselectedResourceType;


        /// <summary>
        /// Auto selects a specific Trade button in the Buy tab.
        /// Leave empty to keep default behavior of selecting Eras Convenience first if possible.
        /// </summary>
        public FarmManagementTradeType PreselectedTradeButton;
    }
}
