/*
 * Shows the outskirt upgrade info view at the bottom left whenever the clicked object is an
 * outskirt context menu object; null gives false.
 */
namespace PELSALIA.AoK
{
  public class ContextMenuUpgradeOutskirtInfoComponentProxy : AContextMenuComponentProxy
  {
    public override ContextMenuPosition ContextMenuPosition
    {
      get { return ContextMenuPosition.BottomLeft; }
    }

    protected override string PrefabName
    {
      get { return "ContextMenuUpgradeOutskirtInfoComponent"; }
    }

    public override bool CheckDisplay()
    {
      var contextMenuObject = ContextMenuService.GetClickedBuilding();
      return contextMenuObject is IOutskirtContextMenuObject;
    }
  }
}
