/*
 * Shows the progress view at the bottom right while the clicked building has production or
 * construction data. CheckDisplay caches the building and both data records on each
 * clicked-building change. The production and construction events then update that cache and
 * request or hide the view without another click. Each handler acts only on events for the cached
 * building, matched by building id and farm type, so it does nothing before a CheckDisplay has
 * found a building.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
  public class ContextMenuProgressComponentProxy : AContextMenuComponentProxy
  {
    ProductionData currentProductionData;
    ConstructionData currentConstructionData;
    BuildingData currentBuildingData;

    protected override void AddListeners()
    {
      ProductionService.ProductionAdded += OnProductionAdded;
      ProductionService.ProductionRemoved += OnProductionRemoved;
      BuildingService.BuildingStateChanged += OnBuildingStateChanged;
      BuildingService.ConstructionAdded += OnConstructionAdded;
      BuildingService.ConstructionRemoved += OnConstructionRemoved;
      base.AddListeners();
    }

    protected override void RemoveListeners()
    {
      ProductionService.ProductionAdded -= OnProductionAdded;
      ProductionService.ProductionRemoved -= OnProductionRemoved;
      BuildingService.BuildingStateChanged -= OnBuildingStateChanged;
      BuildingService.ConstructionAdded -= OnConstructionAdded;
      BuildingService.ConstructionRemoved -= OnConstructionRemoved;
      base.RemoveListeners();
    }

    public override ContextMenuPosition ContextMenuPosition
    {
      get { return ContextMenuPosition.BottomRight; }
    }

    protected override string PrefabName
    {
      get { return "ContextMenuProgressComponent"; }
    }

    public override bool CheckDisplay()
    {
      var building = ContextMenuService.GetClickedBuilding() as IContextMenuBuildingObject;
      var buildingData = building?.BuildingData;
      if (buildingData != null)
      {
        currentBuildingData = buildingData;
        // Both records are looked up with the current farm's player side and farm type; either one
        // being present is enough to show.
        currentProductionData = ProductionService.GetProductionData(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType, currentBuildingData.BuildingId);
        currentConstructionData = BuildingService.GetConstructionData(FarmService.CurrentFarm.IsMyPlayer, FarmService.CurrentFarmType, currentBuildingData.BuildingId);
        return (currentProductionData != null || currentConstructionData != null);
      }
      // Clearing the cache stops the event handlers from acting on a building that is no longer
      // clicked.
      currentBuildingData = null;
      currentProductionData = null;
      currentConstructionData = null;
      return false;
    }

    void OnProductionAdded(ProductionData production)
    {
      // Production events also compare the player side, so an event whose IsMyPlayer differs from
      // the current farm's is ignored even when id and farm type match.
      if (currentBuildingData != null && production.BuildingId == currentBuildingData.BuildingId && production.FarmType == currentBuildingData.FarmType && production.IsMyPlayer == FarmService.CurrentFarm.IsMyPlayer)
      {
        currentProductionData = production;
        RequestDisplay();
      }
    }

    void OnProductionRemoved(bool isMyPlayer, FarmsType farmId, int buildingId)
    {
      if (currentBuildingData != null && buildingId == currentBuildingData.BuildingId && farmId == currentBuildingData.FarmType && isMyPlayer == FarmService.CurrentFarm.IsMyPlayer)
      {
        currentProductionData = null;
        HideDisplay();
      }
    }

    void OnConstructionAdded(ConstructionData construction)
    {
      if (currentBuildingData != null && construction.BuildingId == currentBuildingData.BuildingId && construction.FarmType == currentBuildingData.FarmType)
      {
        currentConstructionData = construction;
        RequestDisplay();
      }
    }

    void OnConstructionRemoved(FarmsType farmType, int buildingId)
    {
      if (currentBuildingData != null && buildingId == currentBuildingData.BuildingId && farmType == currentBuildingData.FarmType)
      {
        currentConstructionData = null;
        HideDisplay();
      }
    }

    void OnBuildingStateChanged(BuildingData building)
    {
      if (currentBuildingData != null && building.BuildingId == currentBuildingData.BuildingId && building.FarmType == currentBuildingData.FarmType)
      {
        // Re-dispatches ClickedBuildingChanged with the current clicked object. Every proxy, not
        // only this one, runs CheckDisplay again, and this cache is rebuilt.
        ContextMenuService.RefreshContextMenu();
      }
    }
  }
}
