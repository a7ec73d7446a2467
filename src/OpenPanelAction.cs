/*
 * Opens a panel chosen by name on a given layer and sets the Panel trigger on Tutorial once that
 * same panel reports it is visible. Enter subscribes and opens, and Exit unsubscribes, so
 * visibility events after Exit are ignored.
 */
using Core.Localization;
using PELSALIA.AoK.Generated;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class OpenPanelAction : ATutorialAction
    {
        [SerializeField, Tooltip("The layer where the panel should be sorted")]
        private PanelLayerType layer;
        [SerializeField, PanelType, Tooltip("The panel identifier use the name from the PanelType.cs")]
        private string panelIdentifier;

        private ScreenIdentifier screenIdentifier;

        private IUIProperties Properties { get; }

        protected override void Enter()
        {
            screenIdentifier = new ScreenIdentifier(panelIdentifier, "Default");

            // Subscribing before the open call means a PanelVisible raised while OpenPanel runs is
            // still caught.
            UIService.PanelVisible += OnPanelVisible;
            UIService.OpenPanel(new OpenPanelVO(screenIdentifier, layer, Properties));
        }

        protected override void Exit()
        {
            UIService.PanelVisible -= OnPanelVisible;
        }

        private void OnPanelVisible(ScreenIdentifier identifier)
        {
            if (screenIdentifier == identifier)
            {
                Tutorial.SetTrigger(TutorialConstant.Panel);
            }
        }
    }
}
