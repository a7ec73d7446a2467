/*
 * A NodeCanvas action that sets the music volume to the configured value and ends successfully at
 * once.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace PELSALIA.AoK
{
  [Category("AoK")]
  public class ChangeMusicVolumeAction : ActionTask
  {
    public float Volume;

    protected override void OnExecute()
    {
      AudioService.SetMusicVolume(Volume);
      EndAction(true);
    }
  }
}
