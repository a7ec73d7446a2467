/*
 * Shows the fuel section of a building's context menu while a farm machine is the clicked building
 * and the choose-fuel flag is set. Each flag change re-checks both conditions to show or hide the
 * section. Closing the context menu clears the flag, which raises the flag event for any listener
 * still subscribed.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
    public class ContextMenuFuelComponentProxy : AContextMenuComponentProxy
    {
        public override ContextMenuPosition ContextMenuPosition => ContextMenuPosition.Middle;

        protected override string PrefabName => "ContextMenuFuelComponent";

        protected override void AddListeners()
        {
            FarmMachineService.ChosenFuelFlagChanged += OnFuelFlagChanged;
            ContextMenuService.ContextMenuClosed += OnContextMenuClosed;
        }

        protected override void RemoveListeners()
        {
            FarmMachineService.ChosenFuelFlagChanged -= OnFuelFlagChanged;
            ContextMenuService.ContextMenuClosed -= OnContextMenuClosed;
        }

        public override bool CheckDisplay()
        {
            return ContextMenuService.GetClickedBuilding() is IFarmMachineContextMenuObject &&
                   FarmMachineService.GetChooseFuelFlag();
        }


        private void OnFuelFlagChanged(bool flagActive)
        {
            if (CheckDisplay())
            {
                RequestDisplay();
            }
            else
            {
                HideDisplay();
            }
        }


        /// <summary>
        /// Clearing the flag raises the event only if the flag was set, because SetChooseFuelFlag
        /// ignores unchanged values.
        /// </summary>
        private static void OnContextMenuClosed()
        {
            FarmMachineService.SetChooseFuelFlag(false);
        }
    }
}
