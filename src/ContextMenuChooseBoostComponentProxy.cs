/*
 * Offers the boost picker at the bottom middle for a clicked building that has boost recipes and a
 * production not yet boosted.
 */
namespace PELSALIA.AoK
{
  public class ContextMenuChooseBoostComponentProxy : AContextMenuComponentProxy
  {
    ProductionData currentProductionData;

    public override ContextMenuPosition ContextMenuPosition
    {
      get { return ContextMenuPosition.BottomMiddle; }
    }

    protected override string PrefabName
    {
      get { return "ContextMenuChooseBoostComponent"; }
    }

    public override bool CheckDisplay()
    {
      var building = ContextMenuService.GetClickedBuilding() as IContextMenuBuildingObject;
      var buildingData = building?.BuildingData;
      // Null-conditional access makes a missing building or recipe list fall through to false; an
      // empty list also returns false.
      if (buildingData?.BoostRecipes != null && buildingData.BoostRecipes.Length > 0)
      {
        var productionData = ProductionService.GetProductionData(FarmService.CurrentFarm.IsMyPlayer, buildingData.FarmType, buildingData.BuildingId);
        return productionData != null && productionData.BoosterId <= 0;//show only if boosts are available and the production is not boosted yet
      }
      return false;
    }
  }
}
