/*
 * Shows the building name view at the middle top when the clicked object has a name and either
 * that name is activated or its subline mode is anything but None.
 */
namespace PELSALIA.AoK
{
  public class ContextMenuBuildingNameComponentProxy : AContextMenuComponentProxy
  {
    const string prefabName = "ContextMenuBuildingNameComponent";

    public override ContextMenuPosition ContextMenuPosition
    {
      get { return ContextMenuPosition.MiddleTop; }
    }

    protected override string PrefabName
    {
      get { return prefabName; }
    }

    public override bool CheckDisplay()
    {
      var contextMenuObject = ContextMenuService.GetClickedBuilding();
      var contextMenuNamedObject = contextMenuObject as IContextMenuNamedObject;
      return contextMenuNamedObject != null && (contextMenuNamedObject.IsNameActivated || contextMenuNamedObject.SublineMode != IContextMenuNamedObjectSublineMode.None);
    }
  }
}
