/*
 * Shows the product picker at the bottom middle and right for a building that can produce, is idle
 * and has no production record.
 */
namespace PELSALIA.AoK
{
  public class ContextMenuChooseRecipeComponentProxy : AContextMenuComponentProxy
  {
    public override ContextMenuPosition ContextMenuPosition
    {
      get { return ContextMenuPosition.BottomMiddleAndRight; }
    }

    protected override string PrefabName
    {
      get { return "ContextMenuChooseProductComponent"; }
    }

    public override bool CheckDisplay()
    {
      var building = ContextMenuService.GetClickedBuilding() as IContextMenuBuildingObject;
      var buildingData = building?.BuildingData;
      if (buildingData != null)
      {
        var productionData = ProductionService.GetProductionData(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType, buildingData.BuildingId);
        // Any production data, even on an idle building, keeps this hidden;
        // ContextMenuProgressComponentProxy shows whenever such data exists.
        if (buildingData.CanProduce && buildingData.BuildingState == BuildingState.Idle && productionData == null)
        {
          return true;
        }
      }
      return false;
    }
  }
}
