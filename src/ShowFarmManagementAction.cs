/*
 * Opens the farm management dialog in the foreground on a chosen tab, with a resource and a trade
 * button preselected. It raises no trigger of its own and Exit leaves the dialog open, so this
 * step itself never advances the tutorial.
 */
using PELSALIA.AoK.Generated;
using PELSALIA.AoK.Generated.Balancing;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class ShowFarmManagementAction : ATutorialAction
    {
        [SerializeField, Tooltip("The tab of the farm management that should selected")]
        private FarmManagementTabType tabType;
        
        [SerializeField, Tooltip("The resource that should preselected")]
        private ResourcesType resourcesType;

        [SerializeField, Tooltip("The trade button that should preselected")]
        private FarmManagementTradeType tradeType;

        protected override void Enter()
        {
            UIService.OpenDialog(new OpenDialogVO(
                ScreenIdentifierType.FarmManagementDialogIdentifier,
                new FarmManagementDialogProperties
                {
                    Tab = tabType,
                    PreselectedResourceType = resourcesType,
                    PreselectedTradeButton = tradeType
                },
                DialogPriority.Foreground));
        }

        protected override void Exit()
        {
        }
    }
}
