/*
 * A NodeCanvas action that sets the bound world-map unit to show its front or its back, then ends
 * successfully at once.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace PELSALIA.AoK
{
  [Category("AoK")]
  public class ChangeFacingAction : ActionTask
  {
    public BBParameter<WorldMapUnitComponent> Unit;
    public bool ShowFront;

    protected override void OnExecute()
    {
      Unit.value.SetFrontBackStatus(ShowFront);
      EndAction(true);
    }
  }
}
