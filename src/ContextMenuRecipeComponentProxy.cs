/*
 * Shows the recipe view in the middle while the choose-recipe flag is on and the clicked building
 * can produce. CheckDisplay remembers the building, and the flag-changed event shows or hides the
 * view against it. Closing the context menu, or the building leaving Idle, turns the flag off.
 */
namespace PELSALIA.AoK
{
  public class ContextMenuRecipeComponentProxy : AContextMenuComponentProxy
  {
    BuildingData currentBuildingData;

    protected override void AddListeners()
    {
      ContextMenuService.ChooseRecipeFlagChanged += OnChooseRecipeFlagChanged;
      ContextMenuService.ContextMenuClosed += OnContextMenuClosed;
      BuildingService.BuildingStateChanged += OnBuildingStateChanged;
      base.AddListeners();
    }

    protected override void RemoveListeners()
    {
      ContextMenuService.ChooseRecipeFlagChanged -= OnChooseRecipeFlagChanged;
      ContextMenuService.ContextMenuClosed -= OnContextMenuClosed;
      BuildingService.BuildingStateChanged -= OnBuildingStateChanged;
      base.RemoveListeners();
    }

    public override ContextMenuPosition ContextMenuPosition
    {
      get { return ContextMenuPosition.Middle; }
    }

    protected override string PrefabName
    {
      get { return "ContextMenuRecipeComponent"; }
    }

    public override bool CheckDisplay()
    {
      var building = ContextMenuService.GetClickedBuilding() as IContextMenuBuildingObject;
      var buildingData = building?.BuildingData;
      if (buildingData != null)
      {
        currentBuildingData = buildingData;
        return ContextMenuService.GetChooseRecipeFlag() && currentBuildingData.CanProduce;
      }
      return false;
    }

    void OnChooseRecipeFlagChanged(bool chooseRecipeActive)
    {
      // Uses the building cached by the last CheckDisplay that found one.
      if (chooseRecipeActive && currentBuildingData != null && currentBuildingData.CanProduce)
      {
        RequestDisplay();
      }
      else
      {
        HideDisplay();
      }
    }

    /// <summary>
    /// Touches no instance state. Setting false dispatches only if the flag was on, and that
    /// dispatch reaches OnChooseRecipeFlagChanged, which hides the view.
    /// </summary>
    static void OnContextMenuClosed()
    {
      ContextMenuService.SetChooseRecipeFlag(false);
    }

    void OnBuildingStateChanged(BuildingData building)
    {
      // Clearing the flag dispatches false, which hides this view through
      // OnChooseRecipeFlagChanged.
      if (currentBuildingData != null && building.BuildingId == currentBuildingData.BuildingId && building.FarmType == currentBuildingData.FarmType && building.BuildingState != BuildingState.Idle)
      {
        ContextMenuService.SetChooseRecipeFlag(false);//close choose building mode if timber yard, etc. has been sent to production
      }
    }
  }
}
