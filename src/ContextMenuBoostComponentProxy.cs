/*
 * Shows the boost view in the middle slot while a boost is chosen and the clicked building can
 * take it, reacting both to clicked-building changes and to changes of the chosen boost.
 */
using PELSALIA.AoK.Generated.Balancing;

namespace PELSALIA.AoK
{
  public class ContextMenuBoostComponentProxy : AContextMenuComponentProxy
  {
    protected override void AddListeners()
    {
      ContextMenuService.ChosenBoostChanged += OnBoostChanged;
      base.AddListeners();
    }
    protected override void RemoveListeners()
    {
      ContextMenuService.ChosenBoostChanged -= OnBoostChanged;
      base.RemoveListeners();
    }

    public override ContextMenuPosition ContextMenuPosition { get { return ContextMenuPosition.Middle; } }

    protected override string PrefabName { get { return "ContextMenuBoostComponent"; } }

    /// <summary>
    /// Uses only the new boost value; the building checks in CheckDisplay run when the clicked
    /// building changes.
    /// </summary>
    void OnBoostChanged(RecipesType boost)
    {
      if (boost != RecipesType.None)
      {
        RequestDisplay();
      }
      else
      {
        HideDisplay();
      }
    }

    public override bool CheckDisplay()
    {
      var building = ContextMenuService.GetClickedBuilding() as IContextMenuBuildingObject;
      var buildingData = building?.BuildingData;
      if (buildingData != null)
      {
        // E.g. a chosen boost, two boost recipes and BoosterId 0 give true; BoosterId 4 or no
        // production data give false.
        if (ContextMenuService.ChosenBoost != RecipesType.None && buildingData.BoostRecipes != null && buildingData.BoostRecipes.Length > 0)
        {
          var productionData = ProductionService.GetProductionData(FarmService.CurrentFarm.IsMyPlayer, buildingData.FarmType, buildingData.BuildingId);
          return productionData != null && productionData.BoosterId <= 0;//show only if there is a selected boost available and the production is not boosted yet
        }
      }
      return false;
    }
  }
}
