/*
 * Shows the upgrade info view at the bottom left for any clicked building object that has building
 * data, regardless of its state or production.
 */
namespace PELSALIA.AoK
{
  public class ContextMenuUpgradeInfoComponentProxy : AContextMenuComponentProxy
  {
    public override ContextMenuPosition ContextMenuPosition
    {
      get { return ContextMenuPosition.BottomLeft; }
    }

    protected override string PrefabName
    {
      get { return "ContextMenuUpgradeInfoComponent"; }
    }

    public override bool CheckDisplay()
    {
      var contextMenuObject = ContextMenuService.GetClickedBuilding();
      var building = contextMenuObject as IContextMenuBuildingObject;
      return building?.BuildingData != null;
    }
  }
}
