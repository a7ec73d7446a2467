/*
 * Shows the info view at the bottom right only for a clicked building that is idle and cannot
 * produce; a missing building or missing building data gives false.
 */
namespace PELSALIA.AoK
{
  public class ContextMenuInfoPanelComponentProxy : AContextMenuComponentProxy
  {
    public override ContextMenuPosition ContextMenuPosition
    {
      get { return ContextMenuPosition.BottomRight; }
    }

    protected override string PrefabName
    {
      get { return "ContextMenuInfoComponent"; }
    }

    public override bool CheckDisplay()
    {
      var building = ContextMenuService.GetClickedBuilding() as IContextMenuBuildingObject;
      var buildingData = building?.BuildingData;
      if (buildingData != null)
      {
        return !buildingData.CanProduce && buildingData.BuildingState == BuildingState.Idle;
      }
      return false;
    }
  }
}
