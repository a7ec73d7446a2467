/*
 * Describes where the fuel-choice menu appears and lets it show only while a farm machine is the
 * clicked building.
 */
namespace PELSALIA.AoK
{
    public class ContextMenuChooseFuelComponentProxy : AContextMenuComponentProxy
    {
        public override ContextMenuPosition ContextMenuPosition => ContextMenuPosition.BottomMiddleAndRight;

        protected override string PrefabName => "ContextMenuChooseFuelComponent";

        public override bool CheckDisplay()
        {
            return ContextMenuService.GetClickedBuilding() is IFarmMachineContextMenuObject;
        }
    }
}
